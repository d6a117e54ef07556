// Stand-in for Mono.Android's Android.OS.Environment: the public Downloads folder is the device's Downloads folder.
using AndroidDevice;

namespace Android.OS
{
	public static class Environment
	{
		public static readonly string DirectoryDownloads = "Download";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
			Device.StorageFolder(type == DirectoryDownloads ? "Downloads" : type);
	}
}
