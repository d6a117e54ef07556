// Stand-in for Mono.Android's Android.App.ActionBar: title, shown/hidden, and tabs navigation whose selection
// raises TabSelected/TabUnselected/TabReselected as Android's action bar does.
using System;
using System.Collections.Generic;

namespace Android.App
{
	public class ActionBar : Java.Lang.Object
	{
		readonly List<Tab> tabs = new List<Tab>();
		Tab selected;

		internal ActionBar(Activity activity) { Title = activity.GetType().GetCustomAttributes(typeof(ActivityAttribute), false) is ActivityAttribute[] a && a.Length > 0 ? a[0].Label : null; }

		public string Title { get; set; }

		public bool IsShowing { get; private set; } = true;

		public ActionBarNavigationMode NavigationMode { get; set; }

		public int SelectedNavigationIndex => selected?.Position ?? -1;

		public int TabCount => tabs.Count;

		internal IReadOnlyList<Tab> Tabs => tabs;

		public void Hide() => IsShowing = false;

		public void Show() => IsShowing = true;

		public Tab NewTab() => new Tab(this);

		/// <summary>Adds a tab; the first tab added is selected, as on Android.</summary>
		public void AddTab(Tab tab)
		{
			tab.Position = tabs.Count;
			tabs.Add(tab);
			if (tabs.Count == 1)
				SelectTab(tab);
		}

		public Tab GetTabAt(int index) => tabs[index];

		public void SetSelectedNavigationItem(int position) => SelectTab(tabs[position]);

		public void SelectTab(Tab tab)
		{
			var transaction = new FragmentTransaction(null);
			if (tab == selected)
			{
				tab.Raise(2, transaction);
				return;
			}
			var old = selected;
			selected = tab;
			if (old != null)
				old.Raise(1, transaction);
			tab.Raise(0, transaction);
		}

		public class Tab : Java.Lang.Object
		{
			readonly ActionBar bar;

			internal Tab(ActionBar bar) { this.bar = bar; }

			public int Position { get; internal set; } = -1;

			public string Text { get; set; }

			public Java.Lang.Object Tag { get; set; }

			public event EventHandler<TabEventArgs> TabSelected;
			public event EventHandler<TabEventArgs> TabUnselected;
			public event EventHandler<TabEventArgs> TabReselected;

			public Tab SetText(string text)
			{
				Text = text;
				return this;
			}

			public void Select() => bar.SelectTab(this);

			internal void Raise(int which, FragmentTransaction transaction)
			{
				var handler = which == 0 ? TabSelected : which == 1 ? TabUnselected : TabReselected;
				handler?.Invoke(this, new TabEventArgs(transaction));
			}
		}

		public class TabEventArgs : EventArgs
		{
			public TabEventArgs(FragmentTransaction fragmentTransaction) { FragmentTransaction = fragmentTransaction; }

			public FragmentTransaction FragmentTransaction { get; }
		}
	}

	public enum ActionBarNavigationMode
	{
		Standard = 0,
		List = 1,
		Tabs = 2
	}
}
