// Stand-in for Mono.Android's Android.Content.Res.Resources and Configuration: strings and string arrays come from
// the app's Resources/values files, display metrics are those of a plain phone screen.
using Android.Util;
using AndroidDevice;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		public string GetString(int id) => Device.Resources.GetString(id);

		public string[] GetStringArray(int id) => Device.Resources.GetStringArray(id);

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	/// <summary>The device configuration handed to OnConfigurationChanged.</summary>
	public class Configuration : Java.Lang.Object
	{
	}
}
