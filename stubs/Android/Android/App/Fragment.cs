// Stand-in for Mono.Android's Android.App.Fragment, FragmentManager and FragmentTransaction: a committed
// transaction adds the fragment on the main thread's next turn, creating its view into the container of that id.
using System.Collections.Generic;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidDevice;

namespace Android.App
{
	public class Fragment : Java.Lang.Object, IHostedFragment
	{
		public Activity Activity { get; private set; }

		public FragmentManager FragmentManager => Activity?.FragmentManager;

		public Resources Resources => Activity != null ? Activity.Resources : throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to Activity");

		public View View { get; private set; }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnResume() { }

		Activity.LifeState IHostedFragment.FragmentState { get; set; }
		View IHostedFragment.FragmentView => View;
		int IHostedFragment.ContainerId { get; set; }

		void IHostedFragment.Attach(Activity activity)
		{
			Activity = activity;
		}

		void IHostedFragment.Create(LayoutInflater inflater, ViewGroup container)
		{
			OnCreate(null);
			View = OnCreateView(inflater, container, null);
		}

		/// <summary>
		/// Start, pause, stop and destroy reach no Fragment hook here, whereas Android calls
		/// onStart, onPause, onStop and onDestroy.
		/// </summary>
		void IHostedFragment.Start() { }
		void IHostedFragment.Resume() => OnResume();
		void IHostedFragment.Pause() { }
		void IHostedFragment.Stop() { }
		void IHostedFragment.Destroy() { }
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;

		internal FragmentManager(Activity activity) { this.activity = activity; }

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly Activity activity;
		readonly List<(char, int, IHostedFragment)> ops = new List<(char, int, IHostedFragment)>();

		internal FragmentTransaction(Activity activity) { this.activity = activity; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			ops.Add(('a', containerViewId, fragment));
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			ops.Add(('r', 0, fragment));
			return this;
		}

		public int Commit()
		{
			FragmentSteps.Commit(activity, ops);
			// This always returns 0, whereas Android returns the back-stack entry id, or a
			// negative number without addToBackStack.
			return 0;
		}
	}
}
