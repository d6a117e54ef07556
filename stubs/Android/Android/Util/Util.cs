// Stand-in for Mono.Android's Android.Util: Log (written to the device's logcat), IAttributeSet, DisplayMetrics of a
// plain phone screen, and ComplexUnitType.
using AndroidDevice;

namespace Android.Util
{
	public static class Log
	{
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);

		static int Write(string level, string tag, string msg)
		{
			Device.Log(level, tag, msg);
			return msg?.Length ?? 0;
		}
	}

	public interface IAttributeSet
	{
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; } = 720;
		public int HeightPixels { get; set; } = 1280;
		public float Density { get; set; } = 2f;
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Sp = 2
	}
}
