// Stand-in for Mono.Android's Android.Content.Intent and IntentFilter: the target activity (or action, data and
// categories), flags and extras, as the app builds and reads them.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryHome = "android.intent.category.HOME";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";

		Bundle extras;

		public Intent() { }

		public Intent(string action) { Action = action; }

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		/// <summary>
		/// The context is ignored and only the class is kept, whereas Android builds the component
		/// from the context's package name and the class.
		/// </summary>
		public Intent(Context packageContext, Type type) { Component = type; }

		/// <summary>The activity class an explicit intent names.</summary>
		internal Type Component { get; set; }

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public ActivityFlags Flags { get; set; }

		public ICollection<string> Categories { get; } = new List<string>();

		/// <summary>The extras, or null when none were put.</summary>
		public Bundle Extras => extras;

		Bundle Bag => extras ??= new Bundle();

		public Intent AddCategory(string category)
		{
			Categories.Add(category);
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent PutExtra(string name, string value) => Put(name, value);

		internal Intent Put(string name, object value)
		{
			Bag.Put(name, value);
			return this;
		}

		public string GetStringExtra(string name) => extras?.GetString(name);
		public long GetLongExtra(string name, long defaultValue) => extras?.GetValue(name) is long value ? value : defaultValue;

		/// <summary>
		/// Only the action and the class's short name appear here; Android's text also shows the
		/// data, categories, flags and the package-qualified component when they are set.
		/// </summary>
		public override string ToString() => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Component != null ? "cmp=" + Component.Name + " " : "") + "}";
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x4000000,
		ClearTask = 0x8000,
		ExcludeFromRecents = 0x800000,
		MultipleTask = 0x8000000,
		NewTask = 0x10000000
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action) { Actions.Add(action); }

		internal IntentFilter(IEnumerable<string> actions, int priority)
		{
			Actions.AddRange(actions);
			Priority = priority;
		}

		internal List<string> Actions { get; } = new List<string>();

		public int Priority { get; set; }
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}
}
