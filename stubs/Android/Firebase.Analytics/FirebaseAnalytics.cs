// Stand-in for Firebase.Analytics.FirebaseAnalytics (an analytics service): each logged event is written to the
// device's log and reported on the next screen, with its parameters.
using System.Linq;
using Android.Content;
using Android.OS;
using AndroidDevice;

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics : Java.Lang.Object
	{
		static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
		bool enabled = true;

		FirebaseAnalytics() { }

		public static FirebaseAnalytics GetInstance(Context context) => instance;

		public void SetAnalyticsCollectionEnabled(bool enabled) => this.enabled = enabled;

		public void LogEvent(string name, Bundle parameters)
		{
			if (!enabled)
				return;
			var line = name + " {" + string.Join(", ", (parameters?.KeySet() ?? new string[0]).Select(key => key + "=" + parameters.GetValue(key))) + "}";
			Device.Log("I", "FA", "Logging event: " + line);
			Device.Note("analytics: " + line);
		}
	}
}
