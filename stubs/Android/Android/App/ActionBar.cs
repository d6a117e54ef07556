// Stand-in for Mono.Android's Android.App.ActionBar: title, shown/hidden, and tabs navigation whose selection
// raises TabSelected as Android's action bar does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.App
{
	public class ActionBar : Java.Lang.Object
	{
		readonly List<Tab> tabs = new List<Tab>();
		Tab selected;

		internal ActionBar(Activity activity) { Title = activity.GetType().GetCustomAttribute<ActivityAttribute>(false)?.Label; }

		public string Title { get; set; }

		public bool IsShowing { get; private set; } = true;

		public ActionBarNavigationMode NavigationMode { get; set; }

		public void Hide() => IsShowing = false;

		public Tab NewTab() => new Tab();

		/// <summary>Adds a tab; the first tab added is selected, as on Android.</summary>
		public void AddTab(Tab tab)
		{
			tab.Position = tabs.Count;
			tabs.Add(tab);
			if (tabs.Count == 1)
				SelectTab(tab);
		}

		public void SetSelectedNavigationItem(int position) => SelectTab(tabs[position]);

		void SelectTab(Tab tab)
		{
			if (tab == selected)
				return;
			selected = tab;
			tab.Raise();
		}

		public class Tab : Java.Lang.Object
		{
			internal Tab() { }

			public int Position { get; internal set; } = -1;

			public event EventHandler<TabEventArgs> TabSelected;

			/// <summary>The tab's label (nothing draws it here).</summary>
			public Tab SetText(string text) => this;

			internal void Raise() => TabSelected?.Invoke(this, new TabEventArgs());
		}

		public class TabEventArgs : EventArgs
		{
		}
	}

	public enum ActionBarNavigationMode
	{
		Standard = 0,
		Tabs = 2
	}
}
