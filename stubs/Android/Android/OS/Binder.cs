// Stand-in for Mono.Android's Android.OS.IBinder and IParcelable (a window token; saved view state).
namespace Android.OS
{
	public interface IBinder
	{
	}

	public interface IParcelable
	{
	}

	/// <summary>The token of a window its views are attached to.</summary>
	sealed class Binder : Java.Lang.Object, IBinder, IParcelable
	{
	}
}
