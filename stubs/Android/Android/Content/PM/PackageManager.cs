// Stand-in for Mono.Android's Android.Content.PM: the package manager's launch intent and the ConfigChanges flags.
using System;
using Android.App;
using AndroidDevice;

namespace Android.Content.PM
{
	public class PackageManager : Java.Lang.Object
	{
		/// <summary>The intent that starts the app's launcher activity ([Activity(MainLauncher = true)]).</summary>
		public Intent GetLaunchIntentForPackage(string packageName)
		{
			if (packageName != Device.PackageName)
				return null;
			return new Intent(Application.Context, Device.Launcher).AddCategory(Intent.CategoryLauncher);
		}
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400
	}
}
