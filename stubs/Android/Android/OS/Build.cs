// Stand-in for Mono.Android's Android.OS.Build: a plain Android 10 (API 29) phone.
namespace Android.OS
{
	public static class Build
	{
		/// <summary>
		/// These values are fixed, whereas Android reports those of the device the app runs on.
		/// </summary>
		public static readonly string Manufacturer = "StandIn";
		public static readonly string Model = "HostPhone";
		public static readonly string Brand = "standin";
		public static readonly string Device = "hostphone";
		public static readonly string Hardware = "host";
		public static readonly string Product = "hostphone";

		public static class VERSION
		{
			public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.Q;
		}
	}

	public enum BuildVersionCodes
	{
		IceCreamSandwichMr1 = 15,
		Q = 29
	}
}
