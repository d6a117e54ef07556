// Stand-in for Mono.Android's Android.Provider: Settings.Secure (ANDROID_ID from the device settings) and the SMS
// inbox's content address.
using Android.Content;
using AndroidDevice;

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Device.Settings.DeviceId : null;
		}
	}

	public static class Telephony
	{
		public static class Sms
		{
			public static class Inbox
			{
				public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse("content://sms/inbox");
			}
		}
	}
}
