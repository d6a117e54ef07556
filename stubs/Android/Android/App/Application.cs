// Stand-in for Mono.Android's Android.App.Application: the app's process-wide context (Application.Context).
using Android.Content;

namespace Android.App
{
	public class Application : ContextWrapper
	{
		/// <summary>The application context of the running app; the device runtime sets it at start.</summary>
		public static Context Context { get; internal set; }
	}
}
