// Stand-in for Mono.Android's Android.Views.Window, IWindowManager and Display: the activity's window (its focused
// view) and a plain phone display.
using Android.App;

namespace Android.Views
{
	public class Window : Java.Lang.Object
	{
		readonly Activity activity;

		internal Window(Activity activity) { this.activity = activity; }

		public View CurrentFocus => activity.Focused;

		public void SetSoftInputMode(SoftInput mode) { }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	public class Display : Java.Lang.Object
	{
	}

	public enum SoftInput
	{
		StateVisible = 4,
		AdjustResize = 16,
		AdjustNothing = 48
	}

	[System.Flags]
	public enum GravityFlags
	{
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Start = 8388611
	}
}
