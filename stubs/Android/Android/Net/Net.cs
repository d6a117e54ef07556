// Stand-in for Mono.Android's Android.Net: Uri (a parsed address) and ConnectivityManager (the host is online).
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text) { this.text = text; }

		public static Uri Empty { get; } = new Uri("");

		public static Uri Parse(string uriString) => new Uri(uriString);

		/// <summary>The path part of an absolute address, else the whole text.</summary>
		public string Path => System.Uri.TryCreate(text, System.UriKind.Absolute, out var uri) ? uri.AbsolutePath : text;

		public override string ToString() => text;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnectedOrConnecting => true;
	}
}
