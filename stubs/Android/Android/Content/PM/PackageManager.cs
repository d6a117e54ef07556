// Stand-in for Mono.Android's Android.Content.PM: the package manager's launch intent and the ConfigChanges flags.
using System;
using System.Linq;
using System.Reflection;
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
			var launcher = Device.App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			return new Intent(Application.Context, launcher).AddCategory(Intent.CategoryLauncher);
		}
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400
	}
}
