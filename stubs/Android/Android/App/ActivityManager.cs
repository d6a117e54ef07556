// Stand-in for Mono.Android's Android.App.ActivityManager: the memory figures of the host.
using System;

namespace Android.App
{
	public class ActivityManager : Java.Lang.Object
	{
		public void GetMemoryInfo(MemoryInfo outInfo)
		{
			var info = GC.GetGCMemoryInfo();
			outInfo.TotalMem = info.TotalAvailableMemoryBytes;
			outInfo.AvailMem = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
		}

		public class MemoryInfo : Java.Lang.Object
		{
			public long TotalMem { get; set; }
			public long AvailMem { get; set; }
		}
	}
}
