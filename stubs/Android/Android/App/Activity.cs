// Stand-in for Mono.Android's Android.App.Activity: a screen of the app. The device runtime (AndroidDevice) calls
// its lifecycle methods in Android's order; its content view is built from the app's layout XML.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidDevice;

namespace Android.App
{
	public class Activity : ContextWrapper
	{
		internal enum LifeState { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

		internal LifeState State;
		internal Activity ResultTo;
		internal int RequestCode = -1;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		internal readonly List<Tuple<int, Result, Intent>> PendingResults = new List<Tuple<int, Result, Intent>>();
		internal readonly List<IHostedFragment> Fragments = new List<IHostedFragment>();
		internal bool NoHistory;
		internal bool BackTracked;
		internal View Focused;
		ActionBar actionBar;
		Window window;
		FragmentManager fragmentManager;

		public Activity()
		{
			Content = new FrameLayout(this) { Host = this };
		}

		/// <summary>The frame SetContentView fills (Android's android.R.id.content).</summary>
		internal FrameLayout Content { get; }

		public Intent Intent { get; set; }

		public bool IsFinishing { get; private set; }

		public ActionBar ActionBar => actionBar ??= new ActionBar(this);

		public Window Window => window ??= new Window(this);

		public IWindowManager WindowManager => new WindowManager();

		public LayoutInflater LayoutInflater => new LayoutInflater(this);

		public View CurrentFocus => Focused;

		public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

		public void SetContentView(int layoutResID)
		{
			Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Content);
		}

		public View FindViewById(int id) => Content.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		/// <summary>Runs the action now when on the main thread, else queues it there.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Device.Ui.IsCurrent)
				action();
			else
				Device.Ui.Enqueue(action);
		}

		public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

		public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);

		public void SetResult(Result resultCode) => SetResult(resultCode, null);

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		/// <summary>Closes this screen once the current handler ends; the one below comes back.</summary>
		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Device.Ui.Enqueue(() => Device.Finish(this));
		}

		/// <summary>
		/// This does nothing in this stub, whereas Android marks the options menu as changed so
		/// that it is built again through onCreateOptionsMenu.
		/// </summary>
		public void InvalidateOptionsMenu() { }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnConfigurationChanged(Configuration newConfig) { }

		/// <summary>Android's default: Back finishes the activity.</summary>
		public virtual void OnBackPressed() => Finish();

		/// <summary>Android's default: Back is tracked here and becomes OnBackPressed when the key comes up.</summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back)
				return false;
			BackTracked = true;
			return true;
		}

		/// <summary>The key coming up: a tracked Back becomes OnBackPressed.</summary>
		internal bool KeyUp(Keycode keyCode)
		{
			if (keyCode != Keycode.Back || !BackTracked)
				return false;
			BackTracked = false;
			OnBackPressed();
			return true;
		}

		internal void PerformCreate()
		{
			State = LifeState.Created;
			// OnCreate always gets a null bundle here, whereas Android passes the saved state when
			// it recreates an activity.
			OnCreate(null);
		}

		internal void PerformStart()
		{
			State = LifeState.Started;
			OnStart();
			foreach (var fragment in Fragments.ToArray())
				fragment.MoveTo(LifeState.Started);
		}

		internal void PerformResume()
		{
			State = LifeState.Resumed;
			OnResume();
			foreach (var fragment in Fragments.ToArray())
				fragment.MoveTo(LifeState.Resumed);
			Device.RequestLayout();
		}

		internal void PerformPause()
		{
			foreach (var fragment in Fragments.ToArray())
				fragment.MoveTo(LifeState.Paused);
			State = LifeState.Paused;
			OnPause();
		}

		/// <summary>
		/// Only the fragments are moved and the state is set here. No OnStop hook exists or runs,
		/// whereas Android calls onStop on the activity.
		/// </summary>
		internal void PerformStop()
		{
			if (State == LifeState.Stopped || State == LifeState.Destroyed || State == LifeState.Created)
				return;
			foreach (var fragment in Fragments.ToArray())
				fragment.MoveTo(LifeState.Stopped);
			State = LifeState.Stopped;
		}

		internal void PerformDestroy()
		{
			foreach (var fragment in Fragments.ToArray())
				fragment.MoveTo(LifeState.Destroyed);
			State = LifeState.Destroyed;
			Device.Forget(this);
			OnDestroy();
		}

		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}
}
