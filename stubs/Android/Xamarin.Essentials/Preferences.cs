// Stand-in for Xamarin.Essentials.Preferences (the served package throws off-device): values are kept in the
// device's shared preferences file "<package>.xamarinessentials", as Essentials does on Android.
using Android.App;
using Android.Content;
using AndroidDevice;

namespace Xamarin.Essentials
{
	public static class Preferences
	{
		static ISharedPreferences File => Application.Context.GetSharedPreferences(Device.PackageName + ".xamarinessentials", FileCreationMode.Private);

		public static bool ContainsKey(string key) => File.Contains(key);

		public static string Get(string key, string defaultValue) => File.GetString(key, defaultValue);

		public static void Set(string key, string value)
		{
			using (var editor = File.Edit())
			{
				if (value == null)
					editor.Remove(key);
				else
					editor.PutString(key, value);
				editor.Apply();
			}
		}

		public static void Clear()
		{
			using (var editor = File.Edit())
				editor.Clear().Apply();
		}
	}
}
