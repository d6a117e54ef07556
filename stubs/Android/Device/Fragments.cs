// Part of the Android stand-in's device runtime: what Android's FragmentManager does for both kinds of fragment
// (Android.App and Android.Support.V4.App): attach, create the view into its container, follow the activity's
// lifecycle, and tear down on removal.
using System.Collections.Generic;
using Android.App;
using Android.Views;

namespace AndroidDevice
{
	/// <summary>What the device needs of a fragment of either kind.</summary>
	interface IHostedFragment
	{
		Activity.LifeState FragmentState { get; set; }
		View FragmentView { get; }
		int ContainerId { get; set; }
		void Attach(Activity activity);
		void Create(LayoutInflater inflater, ViewGroup container);
		void Start();
		void Resume();
		void Pause();
		void Stop();
		void Destroy();
	}

	static class FragmentSteps
	{
		/// <summary>Adds a fragment to an activity: attach, create, view into the container, then up to the activity's state.</summary>
		internal static void Add(Activity activity, IHostedFragment fragment, ViewGroup container, int containerId)
		{
			fragment.ContainerId = containerId;
			fragment.Attach(activity);
			fragment.FragmentState = Activity.LifeState.Created;
			fragment.Create(new LayoutInflater(activity), container);
			if (fragment.FragmentView != null && container != null && fragment.FragmentView.Parent == null)
				container.AddView(fragment.FragmentView);
			activity.Fragments.Add(fragment);
			var target = activity.State == Activity.LifeState.Resumed ? Activity.LifeState.Resumed
				: activity.State == Activity.LifeState.Started || activity.State == Activity.LifeState.Paused ? Activity.LifeState.Started
				: Activity.LifeState.Created;
			fragment.MoveTo(target);
		}

		internal static void Remove(Activity activity, IHostedFragment fragment)
		{
			if (!activity.Fragments.Contains(fragment))
				return;
			fragment.MoveTo(Activity.LifeState.Destroyed);
			activity.Fragments.Remove(fragment);
		}

		/// <summary>Brings a fragment up or down to a state of its activity, step by step as Android does.</summary>
		internal static void MoveTo(this IHostedFragment fragment, Activity.LifeState target)
		{
			var state = fragment.FragmentState;
			if (state == Activity.LifeState.Destroyed)
				return;
			if (target == Activity.LifeState.Started || target == Activity.LifeState.Resumed)
			{
				if (state != Activity.LifeState.Started && state != Activity.LifeState.Resumed)
				{
					fragment.FragmentState = Activity.LifeState.Started;
					fragment.Start();
				}
				if (target == Activity.LifeState.Resumed && fragment.FragmentState != Activity.LifeState.Resumed)
				{
					fragment.FragmentState = Activity.LifeState.Resumed;
					fragment.Resume();
				}
				return;
			}
			if (state == Activity.LifeState.Resumed)
			{
				fragment.FragmentState = Activity.LifeState.Paused;
				fragment.Pause();
				state = Activity.LifeState.Paused;
			}
			if (target == Activity.LifeState.Paused)
				return;
			if (state == Activity.LifeState.Paused || state == Activity.LifeState.Started)
			{
				fragment.FragmentState = Activity.LifeState.Stopped;
				fragment.Stop();
			}
			if (target == Activity.LifeState.Destroyed)
			{
				fragment.FragmentState = Activity.LifeState.Destroyed;
				fragment.Destroy();
				(fragment.FragmentView?.Parent as ViewGroup)?.RemoveView(fragment.FragmentView);
			}
		}

		/// <summary>Runs the operations of a committed transaction, as the main thread's next job.</summary>
		internal static void Commit(Activity activity, List<(char Op, int ContainerId, IHostedFragment Fragment)> ops)
		{
			Device.Ui.Enqueue(() =>
			{
				foreach (var (op, containerId, fragment) in ops)
				{
					if (op == 'r')
					{
						Remove(activity, fragment);
						continue;
					}
					var container = activity.FindViewById(containerId) as ViewGroup;
					if (container == null)
						throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " (" + Device.Resources.Name(containerId) + ") for fragment " + fragment);
					Add(activity, fragment, container, containerId);
				}
			});
		}
	}
}
