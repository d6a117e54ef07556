// Stand-in for Mono.Android's Android.Widget.Toast and PopupMenu: a shown toast is reported once on the next
// screen; a shown popup menu lists its items (from the app's menu XML) until one is pressed or Back closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using AndroidDevice;

namespace Android.Widget
{
	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text) { this.text = text; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));

		public void Show() => Device.Note("toast: " + text);
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class PopupMenu : Java.Lang.Object
	{
		readonly List<MenuItem> items = new List<MenuItem>();

		public PopupMenu(Context context, View anchor) { Context = context; }

		internal Context Context { get; }

		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

		/// <summary>Adds the items of a menu resource (Resources/menu/NAME.xml: item android:id, android:title).</summary>
		public void Inflate(int menuRes)
		{
			foreach (var item in Device.Resources.Menu(menuRes).Descendants().Where(e => e.Name.LocalName == "item"))
				items.Add(new MenuItem(Device.Resources.Id((string)item.Attribute(ResourceTable.AndroidNs + "id") ?? "@+id/item"),
					Device.Resources.Resolve((string)item.Attribute(ResourceTable.AndroidNs + "title"))));
		}

		public void Show() => Device.OpenPopup = this;

		public void Dismiss()
		{
			if (Device.OpenPopup == this)
				Device.OpenPopup = null;
		}

		internal string[] Titles => items.Select(item => item.Title).ToArray();

		/// <summary>An item pressed: the menu closes and MenuItemClick gets the item.</summary>
		internal void Press(int index)
		{
			Dismiss();
			MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(items[index]));
		}

		public class MenuItemClickEventArgs : EventArgs
		{
			public MenuItemClickEventArgs(IMenuItem item) { Item = item; }

			public IMenuItem Item { get; }
		}
	}
}
