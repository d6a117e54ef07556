// Part of the Android stand-in's device runtime: the activity stack of Android's ActivityManager. Starts, finishes
// and resumes activities in Android's lifecycle order, hands results back, and handles the Back key and Home.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidDevice
{
	public static partial class Device
	{
		internal static readonly List<Activity> Stack = new List<Activity>();

		/// <summary>The launcher's home screen is in front (the app went to the background).</summary>
		internal static bool AtHome { get; private set; }

		/// <summary>The activity in front, or null.</summary>
		public static Activity Top => AtHome ? null : Stack.LastOrDefault();

		/// <summary>Context.StartActivity: explicit intents start an activity of the app once the current handler ends.</summary>
		internal static void StartActivity(Context source, Intent intent, int requestCode)
		{
			if (intent.Component == null)
			{
				if (intent.Action == Intent.ActionView && intent.Data != null)
					Note("opened: " + intent.Data);
				else if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome))
					Ui.Enqueue(GoHome);
				else
					throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " }");
				return;
			}
			var caller = requestCode >= 0 ? source as Activity : null;
			Ui.Enqueue(() => Launch(intent, caller, requestCode));
		}

		static void Launch(Intent intent, Activity resultTo, int requestCode)
		{
			AtHome = false;
			if (intent.Flags.HasFlag(ActivityFlags.NewTask) && intent.Flags.HasFlag(ActivityFlags.ClearTask))
			{
				foreach (var old in Stack.AsEnumerable().Reverse().ToList())
					Destroy(old);
			}
			else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
			{
				int index = Stack.FindLastIndex(a => a.GetType() == intent.Component && !a.IsFinishing);
				if (index >= 0)
					foreach (var old in Stack.Skip(index).Reverse().ToList())
						Destroy(old);
			}
			var previous = Stack.LastOrDefault();
			if (previous?.State == Activity.LifeState.Resumed)
				previous.PerformPause();
			var activity = (Activity)Activator.CreateInstance(intent.Component, true);
			activity.Intent = intent;
			activity.ResultTo = resultTo;
			activity.RequestCode = requestCode;
			activity.NoHistory = intent.Component.GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;
			Stack.Add(activity);
			activity.PerformCreate();
			if (activity.IsFinishing)
				Finish(activity);
			else
			{
				activity.PerformStart();
				activity.PerformResume();
			}
			if (previous != null && previous.State != Activity.LifeState.Destroyed && previous != Stack.LastOrDefault())
			{
				if (previous.NoHistory)
					previous.Finish();
				previous.PerformStop();
			}
		}

		/// <summary>Activity.Finish, once the current handler ends: the one below comes back with the result.</summary>
		internal static void Finish(Activity activity)
		{
			if (activity.State == Activity.LifeState.Destroyed || !Stack.Contains(activity))
				return;
			bool wasTop = Stack.LastOrDefault() == activity;
			if (activity.State == Activity.LifeState.Resumed)
				activity.PerformPause();
			Stack.Remove(activity);
			if (activity.ResultTo != null && activity.RequestCode >= 0)
				activity.ResultTo.PendingResults.Add(Tuple.Create(activity.RequestCode, activity.ResultCode, activity.ResultData));
			if (wasTop && !AtHome && Stack.Count > 0)
				ResumeTop();
			activity.PerformStop();
			activity.PerformDestroy();
		}

		static void ResumeTop()
		{
			var top = Stack.Last();
			if (top.State == Activity.LifeState.Stopped || top.State == Activity.LifeState.Created)
				top.PerformStart();
			foreach (var result in top.PendingResults.ToList())
			{
				top.PendingResults.Remove(result);
				top.PerformActivityResult(result.Item1, result.Item2, result.Item3);
			}
			if (top.State != Activity.LifeState.Resumed && Stack.LastOrDefault() == top)
				top.PerformResume();
		}

		static void Destroy(Activity activity)
		{
			if (activity.State == Activity.LifeState.Resumed)
				activity.PerformPause();
			Stack.Remove(activity);
			activity.PerformStop();
			activity.PerformDestroy();
		}

		/// <summary>The Home key (or an app starting the launcher): every activity stops, none is destroyed.</summary>
		static void GoHome()
		{
			AtHome = true;
			foreach (var activity in Stack.AsEnumerable().Reverse().ToList())
			{
				if (activity.State == Activity.LifeState.Resumed)
					activity.PerformPause();
				activity.PerformStop();
			}
		}

		/// <summary>The Back key: closes what is on top (popup, dialog, drop-down), else goes to the activity's key handling.</summary>
		public static void Back()
		{
			if (OpenPopup != null && OpenPopup.Context == Top)
			{
				OpenPopup.Dismiss();
				return;
			}
			var dialog = VisibleDialogs.LastOrDefault();
			if (dialog != null)
			{
				if (dialog.IsCancelable)
					dialog.Cancel();
				return;
			}
			var activity = Top;
			if (activity == null)
				return;
			if (activity.CurrentFocus is Android.Widget.AutoCompleteTextView box && box.IsPopupShowing)
			{
				box.DismissDropDown();
				return;
			}
			// Each key event goes to the focused view's OnKeyPreIme first, which may consume it.
			var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
			var up = new KeyEvent(KeyEventActions.Up, Keycode.Back);
			activity.BackTracked = false;
			if (activity.CurrentFocus?.OnKeyPreIme(Keycode.Back, down) != true)
				activity.OnKeyDown(Keycode.Back, down);
			if (activity.CurrentFocus?.OnKeyPreIme(Keycode.Back, up) != true)
				activity.KeyUp(Keycode.Back);
		}

		/// <summary>Android lets an activity's views, receivers and dialogs go when it is destroyed.</summary>
		internal static void Forget(Activity activity)
		{
			Receivers.RemoveAll(r => r.Context == activity);
			foreach (var dialog in Dialogs.Where(d => d.Context == activity).ToList())
				Dialogs.Remove(dialog);
			if (OpenPopup?.Context == activity)
				OpenPopup = null;
		}
	}
}
