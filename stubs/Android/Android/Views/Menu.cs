// Stand-in for Mono.Android's Android.Views.IMenuItem and IMenu: the items of a menu built from the app's menu XML.
using System.Collections.Generic;

namespace Android.Views
{
	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public interface IMenu
	{
		int Size();
		IMenuItem GetItem(int index);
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

	sealed class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		public int Size() => Items.Count;

		public IMenuItem GetItem(int index) => Items[index];
	}
}
