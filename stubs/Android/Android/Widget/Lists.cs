// Stand-in for Mono.Android's adapter views: AdapterView (its item click event), ListView,
// Spinner, ExpandableListView (groups and children, expanded on demand) and AutoCompleteTextView (its drop-down
// filled by the adapter's filter as text is typed). Rows are the adapter's views, built at layout time.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidDevice;
using Java.Lang;

namespace Android.Widget
{
	public abstract class AdapterView : ViewGroup
	{
		sealed class Observer : DataSetObserver
		{
			readonly AdapterView view;

			internal Observer(AdapterView view) { this.view = view; }

			public override void OnChanged() => view.DataChanged();

			public override void OnInvalidated() => view.DataChanged();
		}

		DataSetObserver observer;
		bool dirty;

		protected AdapterView(Context context) : base(context) { }

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal IAdapter RawAdapter { get; private set; }

		/// <summary>Number of rows shown; row views are the children, built in that order.</summary>
		internal virtual int RowCount => RawAdapter?.Count ?? 0;

		internal virtual View BuildRow(int row) => RawAdapter.GetView(row, null, this);

		public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);

		/// <summary>Hears the adapter's changes (a list adapter's, or an expandable list's own adapter's).</summary>
		internal DataSetObserver DataObserver => observer ??= new Observer(this);

		internal void Attach(IAdapter adapter)
		{
			RawAdapter?.UnregisterDataSetObserver(DataObserver);
			RawAdapter = adapter;
			adapter?.RegisterDataSetObserver(DataObserver);
			DataChanged();
		}

		internal void DataChanged()
		{
			dirty = true;
			Device.RequestLayout();
		}

		/// <summary>Builds the rows again after the adapter or its data changed.</summary>
		internal void EnsureRows()
		{
			if (!dirty)
				return;
			dirty = false;
			RemoveAllViews();
			int count = RowCount;
			for (int row = 0; row < count; row++)
			{
				var view = BuildRow(row);
				if (view != null)
				{
					view.Parent = null;
					AddView(view);
				}
			}
			AddFooters();
		}

		internal virtual void AddFooters() { }

		internal override void PerformLayout()
		{
			EnsureRows();
			base.PerformLayout();
		}

		internal virtual void PerformItemClick(int row)
		{
			if (row < RowCount)
				ItemClick?.Invoke(this, new ItemClickEventArgs(row));
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }

			public int Position { get; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
		}
	}

	public class ListView : AdapterView
	{
		readonly List<View> footers = new List<View>();

		public ListView(Context context) : base(context) { }

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public IListAdapter Adapter
		{
			get => RawAdapter as IListAdapter;
			set => Attach(value);
		}

		public ChoiceMode ChoiceMode { get; set; }

		public void SetSelector(int resID) { }

		public void SetSelection(int position) { }

		/// <summary>A view shown after the rows.</summary>
		public void AddFooterView(View v)
		{
			footers.Add(v);
			DataChanged();
		}

		internal override void AddFooters()
		{
			foreach (var footer in footers)
			{
				(footer.Parent as ViewGroup)?.RemoveView(footer);
				AddView(footer);
			}
		}
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1
	}

	/// <summary>Shows its selected row; picking another selects it.</summary>
	public class Spinner : AdapterView
	{
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ISpinnerAdapter Adapter
		{
			get => RawAdapter as ISpinnerAdapter;
			set
			{
				SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1;
				Attach(value);
			}
		}

		public int SelectedItemPosition { get; private set; } = -1;

		internal override int RowCount => SelectedItemPosition >= 0 ? 1 : 0;

		internal override View BuildRow(int row) => RawAdapter.GetView(SelectedItemPosition, null, this);

		public void SetSelection(int position)
		{
			if (position == SelectedItemPosition)
				return;
			SelectedItemPosition = position;
			DataChanged();
		}

		internal override void PerformItemClick(int row) => SetSelection(row);
	}

	/// <summary>Groups, and the children of expanded groups, as rows.</summary>
	public class ExpandableListView : ListView
	{
		readonly HashSet<int> expanded = new HashSet<int>();
		readonly List<(int Group, int Child)> rows = new List<(int, int)>();
		IExpandableListAdapter adapter;

		public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<GroupClickEventArgs> GroupClick;
		public event EventHandler<ChildClickEventArgs> ChildClick;

		public void SetAdapter(IExpandableListAdapter adapter)
		{
			this.adapter?.UnregisterDataSetObserver(DataObserver);
			this.adapter = adapter;
			adapter?.RegisterDataSetObserver(DataObserver);
			expanded.Clear();
			DataChanged();
		}

		public bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);

		public bool ExpandGroup(int groupPosition)
		{
			if (!expanded.Add(groupPosition))
				return false;
			DataChanged();
			return true;
		}

		public bool CollapseGroup(int groupPosition)
		{
			if (!expanded.Remove(groupPosition))
				return false;
			DataChanged();
			return true;
		}

		public IParcelable OnSaveInstanceState() => null;

		/// <summary>Row r's group and child (child -1 for a group row).</summary>
		internal (int Group, int Child) RowAt(int row) => rows[row];

		internal override int RowCount
		{
			get
			{
				rows.Clear();
				for (int group = 0; adapter != null && group < adapter.GroupCount; group++)
				{
					rows.Add((group, -1));
					if (expanded.Contains(group))
						for (int child = 0; child < adapter.GetChildrenCount(group); child++)
							rows.Add((group, child));
				}
				return rows.Count;
			}
		}

		internal override View BuildRow(int row)
		{
			var (group, child) = rows[row];
			return child < 0
				? adapter.GetGroupView(group, expanded.Contains(group), null, this)
				: adapter.GetChildView(group, child, child == adapter.GetChildrenCount(group) - 1, null, this);
		}

		/// <summary>A tap on a row: a group's click handler takes it (handled, as the app leaves it), else the group toggles.</summary>
		internal override void PerformItemClick(int row)
		{
			var (group, child) = rows[row];
			if (child >= 0)
				ChildClick?.Invoke(this, new ChildClickEventArgs(group, child));
			else if (GroupClick != null)
				GroupClick(this, new GroupClickEventArgs(group));
			else if (!CollapseGroup(group))
				ExpandGroup(group);
		}

		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs(int groupPosition) { GroupPosition = groupPosition; }

			public int GroupPosition { get; }
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(int groupPosition, int childPosition)
			{
				GroupPosition = groupPosition;
				ChildPosition = childPosition;
			}

			public int GroupPosition { get; }
			public int ChildPosition { get; }
		}
	}

	/// <summary>An edit box whose typing runs the adapter's filter and shows the matches in a drop-down.</summary>
	public class AutoCompleteTextView : EditText
	{
		bool blockCompletion;

		public AutoCompleteTextView(Context context) : base(context) { DropDown = new ListView(context); }

		public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { DropDown = new ListView(context); }

		public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { DropDown = new ListView(context); }

		/// <summary>The drop-down's list; its rows are the adapter's views.</summary>
		internal ListView DropDown { get; }

		public IListAdapter Adapter
		{
			get => DropDown.Adapter;
			set => DropDown.Adapter = value;
		}

		public int Threshold { get; set; } = 2;

		public int DropDownWidth { get; set; }

		public bool IsPopupShowing { get; private set; }

		public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

		public void ShowDropDown()
		{
			IsPopupShowing = true;
			DropDown.DataChanged();
		}

		public void DismissDropDown() => IsPopupShowing = false;

		/// <summary>Losing the focus closes the drop-down, as Android's does.</summary>
		protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
		{
			base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
			if (!gainFocus)
				DismissDropDown();
		}

		/// <summary>Sets the text; with filter false the drop-down is left alone.</summary>
		public void SetText(string text, bool filter)
		{
			blockCompletion = !filter;
			try
			{
				Text = text;
			}
			finally
			{
				blockCompletion = false;
			}
		}

		internal override void ChangeText(string value)
		{
			base.ChangeText(value);
			if (blockCompletion)
				return;
			var filter = (Adapter as IFilterable)?.Filter;
			if (value.Length >= Threshold)
				filter?.InvokeFilter(new CharSequence(value), count =>
				{
					if (count > 0 && IsFocused)
						ShowDropDown();
					else
						DismissDropDown();
				});
			else
			{
				DismissDropDown();
				filter?.InvokeFilter(null);
			}
		}

		/// <summary>A drop-down row picked: its item becomes the text, ItemClick follows, then the drop-down closes.</summary>
		internal void PerformCompletion(int row)
		{
			DropDown.EnsureRows();
			var item = Adapter.GetItem(row);
			SetText(item?.ToString() ?? "", false);
			ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(row));
			DismissDropDown();
		}
	}
}
