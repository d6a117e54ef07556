// Stand-in for Mono.Android's Android.App.Fragment, FragmentManager and FragmentTransaction: a committed
// transaction adds the fragment on the main thread's next turn, creating its view into the container of that id.
using System.Collections.Generic;
using Android.Content;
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

		public Context Context => Activity;

		public Resources Resources => Activity != null ? Activity.Resources : throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to Activity");

		public View View { get; private set; }

		public bool IsAdded => Activity != null && FragmentState != Activity.LifeState.Destroyed;

		public virtual void OnAttach(Activity activity) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }

		internal Activity.LifeState FragmentState;
		Activity.LifeState IHostedFragment.FragmentState { get => FragmentState; set => FragmentState = value; }
		View IHostedFragment.FragmentView => View;
		int IHostedFragment.ContainerId { get; set; }

		void IHostedFragment.Attach(Activity activity)
		{
			Activity = activity;
			OnAttach(activity);
		}

		void IHostedFragment.Create(LayoutInflater inflater, ViewGroup container)
		{
			OnCreate(null);
			View = OnCreateView(inflater, container, null);
			OnActivityCreated(null);
		}

		void IHostedFragment.Start() => OnStart();
		void IHostedFragment.Resume() => OnResume();
		void IHostedFragment.Pause() => OnPause();
		void IHostedFragment.Stop() => OnStop();

		void IHostedFragment.Destroy()
		{
			OnDestroyView();
			OnDestroy();
		}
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

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			ops.Add(('p', containerViewId, fragment));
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
			return 0;
		}
	}
}
