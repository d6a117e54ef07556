// Stand-in for Mono.Android's Android.Content.Context and ContextWrapper: resources, system services, shared
// preferences, storage folders, receivers and activity starts, answered by the device runtime (AndroidDevice).
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using AndroidDevice;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string ConnectivityService = "connectivity";
		public const string DownloadService = "download";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string TelephonyService = "phone";

		public virtual Resources Resources => Resources.Instance;

		public virtual Context ApplicationContext => Application.Context;

		public virtual string PackageName => Device.PackageName;

		public virtual PackageManager PackageManager => new PackageManager();

		public virtual ContentResolver ContentResolver => new ContentResolver();

		public string GetString(int resId) => Resources.GetString(resId);

		/// <summary>The system services the app asks for, one of each per device.</summary>
		public virtual Java.Lang.Object GetSystemService(string name) =>
			name == LayoutInflaterService ? new Android.Views.LayoutInflater(this) : Device.SystemService(name);

		/// <summary>A preferences file in the device's shared_prefs folder; the same object for the same name.</summary>
		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Device.Preferences(name);

		/// <summary>App-specific external storage: Downloads for DirectoryDownloads, the data folder's "files" else.</summary>
		public virtual Java.IO.File GetExternalFilesDir(string type) =>
			Device.StorageFolder(type == Android.OS.Environment.DirectoryDownloads ? "Downloads" : Path.Combine("files", type ?? ""));

		public virtual void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			Device.Register(this, receiver, filter);
			return null;
		}

		public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Device.Unregister(receiver);

		public virtual void SetTheme(int resid) { }
	}

	/// <summary>A context that hands everything to another (Android's ContextWrapper).</summary>
	public class ContextWrapper : Context
	{
	}

	public enum FileCreationMode
	{
		Private = 0
	}
}
