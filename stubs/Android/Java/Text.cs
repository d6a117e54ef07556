// Stand-in for Mono.Android's Java.Text.NumberFormat (the app passes it only as null to a progress dialog).
namespace Java.Text
{
	public abstract class NumberFormat : Java.Lang.Object
	{
	}
}
