// Stand-in for Mono.Android's Android.Views.InputMethods: the soft keyboard (no keys drawn; only shown or hidden)
// and the IME action ids an editor reports.
using Android.OS;

namespace Android.Views.InputMethods
{
	public class InputMethodManager : Java.Lang.Object
	{
		internal bool KeyboardShown { get; private set; }

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			var was = KeyboardShown;
			KeyboardShown = false;
			return was;
		}

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			KeyboardShown = true;
			return true;
		}
	}

	public enum HideSoftInputFlags
	{
		None = 0
	}

	public enum ShowFlags
	{
		Implicit = 1
	}

	public enum ImeAction
	{
		Unspecified = 0,
		Go = 2,
		Done = 6
	}
}
