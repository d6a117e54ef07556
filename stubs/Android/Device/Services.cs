// Part of the Android stand-in's device runtime: Android's system services (one of each per device), the
// shared-preferences files and storage folders of the data folder, and the package the app runs as.
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;

namespace AndroidDevice
{
	public static partial class Device
	{
		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
		static readonly Dictionary<string, ISharedPreferences> preferenceFiles = new Dictionary<string, ISharedPreferences>();
		static DeviceSettings servicesFor;

		/// <summary>The app's package name: its Resource class's namespace in lower case.</summary>
		internal static string PackageName => Resources.PackageName;

		internal static Java.Lang.Object SystemService(string name)
		{
			lock (services)
			{
				ForgetOtherDevice();
				if (!services.TryGetValue(name, out var service))
				{
					service = name switch
					{
						Context.ActivityService => new ActivityManager(),
						Context.ConnectivityService => new Android.Net.ConnectivityManager(),
						Context.DownloadService => new DownloadManager(),
						Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
						Context.TelephonyService => new Android.Telephony.TelephonyManager(),
						_ => null
					};
					services[name] = service;
				}
				return service;
			}
		}

		internal static ISharedPreferences Preferences(string name)
		{
			lock (services)
			{
				ForgetOtherDevice();
				if (!preferenceFiles.TryGetValue(name, out var found))
					preferenceFiles[name] = found = new SharedPreferences(Path.Combine(Settings.DataFolder, "shared_prefs", name + ".xml"));
				return found;
			}
		}

		/// <summary>A folder of the device's storage, made when missing, as Android's storage calls hand it out.</summary>
		internal static Java.IO.File StorageFolder(string relativePath)
		{
			var folder = Path.GetFullPath(Path.Combine(Settings.DataFolder, relativePath));
			Directory.CreateDirectory(folder);
			return new Java.IO.File(folder);
		}

		static void ForgetOtherDevice()
		{
			if (servicesFor != Settings)
			{
				services.Clear();
				preferenceFiles.Clear();
				servicesFor = Settings;
			}
		}
	}
}
