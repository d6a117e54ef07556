// Stand-in for Mono.Android's Android.Views.IMenuItem: an item of a menu built from the app's menu XML.
namespace Android.Views
{
	public interface IMenuItem
	{
		int ItemId { get; }
	}

	sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		internal MenuItem(int itemId, string title)
		{
			ItemId = itemId;
			Title = title;
		}

		public int ItemId { get; }

		internal string Title { get; }
	}
}
