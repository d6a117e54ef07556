// Stand-in for Mono.Android's Android.OS.Environment: the public Downloads folder is the device's Downloads folder.
using System.IO;
using AndroidDevice;

namespace Android.OS
{
	public static class Environment
	{
		public static readonly string DirectoryDownloads = "Download";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			var folder = Path.Combine(Device.Settings.DataFolder, type == DirectoryDownloads ? "Downloads" : type);
			Directory.CreateDirectory(folder);
			return new Java.IO.File(Path.GetFullPath(folder));
		}
	}
}
