// Stand-in for Mono.Android's Android.Resource: the framework resource ids the app names.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Drawable
		{
			public const int IcDialogAlert = 0x01080027;
		}
	}
}
