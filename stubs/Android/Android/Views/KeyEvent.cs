// Stand-in for Mono.Android's Android.Views.KeyEvent, Keycode and KeyEventActions (the Back key the device sends).
using System;

namespace Android.Views
{
	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }

		public Keycode KeyCode { get; }

		/// <summary>"KEYCODE_BACK" gives Keycode.Back; an unknown name gives Keycode.Unknown.</summary>
		public static Keycode KeyCodeFromString(string symbolicName)
		{
			var name = symbolicName.StartsWith("KEYCODE_", StringComparison.Ordinal) ? symbolicName.Substring(8).Replace("_", "") : symbolicName;
			return Enum.TryParse(name, true, out Keycode code) ? code : Keycode.Unknown;
		}
	}

	public enum Keycode
	{
		Unknown = 0,
		Back = 4
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1
	}
}
