// Stand-in for Mono.Android's Android.Preferences.PreferenceManager: the app's default preferences file.
using Android.Content;
using AndroidDevice;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
			context.GetSharedPreferences(Device.PackageName + "_preferences", FileCreationMode.Private);
	}
}
