// Stand-in for Mono.Android's Android.Widget adapter types: IAdapter/IListAdapter/ISpinnerAdapter,
// IExpandableListAdapter, BaseAdapter, BaseAdapter<T>, ArrayAdapter, BaseExpandableListAdapter, IFilterable and
// Filter. Adapters tell their views of changes through Android.Database.DataSetObserver, as on Android.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Views;
using AndroidDevice;
using Java.Lang;

namespace Android.Widget
{
	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public interface ISpinnerAdapter : IAdapter
	{
	}

	public interface IExpandableListAdapter
	{
		int GroupCount { get; }
		int GetChildrenCount(int groupPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IFilterable
	{
		Filter Filter { get; }
	}

	/// <summary>The observers an adapter notifies (Android's DataSetObservable).</summary>
	sealed class Observers
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		/// <summary>
		/// Adding an observer twice registers it twice here, and removing one that was never added
		/// is ignored; Android's DataSetObservable throws IllegalStateException in both cases.
		/// </summary>
		internal void Add(DataSetObserver observer) => observers.Add(observer);
		internal void Remove(DataSetObserver observer) => observers.Remove(observer);

		internal void Changed()
		{
			// Observers are notified in the order they were registered, while Android's
			// DataSetObservable notifies them from the last registered to the first.
			foreach (var observer in observers.ToArray())
				observer.OnChanged();
		}

		internal void Invalidated()
		{
			foreach (var observer in observers.ToArray())
				observer.OnInvalidated();
		}
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly Observers observers = new Observers();

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual void NotifyDataSetChanged() => observers.Changed();
		public virtual void NotifyDataSetInvalidated() => observers.Invalidated();
		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }

		/// <summary>The row's value as a Java object (Xamarin wraps it).</summary>
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.From(this[position]);
	}

	/// <summary>Rows of a layout whose text view shows each item's ToString().</summary>
	public class ArrayAdapter : BaseAdapter
	{
		readonly Android.Content.Context context;
		readonly int resource;
		readonly int textViewResourceId;
		readonly System.Collections.IList items;

		protected ArrayAdapter(Android.Content.Context context, int resource, int textViewResourceId, System.Collections.IList items)
		{
			this.context = context;
			this.resource = resource;
			this.textViewResourceId = textViewResourceId;
			this.items = items;
		}

		public override int Count => items.Count;
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.From(items[position]);
		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? new LayoutInflater(context).Inflate(resource, parent, false);
			// If the layout is not a TextView, the cast throws InvalidCastException here, whereas
			// Android's ArrayAdapter throws IllegalStateException.
			var text = textViewResourceId == 0 ? (TextView)view : view.FindViewById<TextView>(textViewResourceId);
			text.Text = items[position]?.ToString() ?? "";
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Android.Content.Context context, int resource, int textViewResourceId, IList<T> objects)
			: base(context, resource, textViewResourceId, (System.Collections.IList)objects) { }
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		readonly Observers observers = new Observers();

		public abstract int GroupCount { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract bool HasStableIds { get; }
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);

		public virtual void NotifyDataSetChanged() => observers.Changed();
		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
	}

	/// <summary>Filters an adapter's data: PerformFiltering then PublishResults, on the main thread's next turn.</summary>
	public abstract class Filter : Java.Lang.Object
	{
		protected abstract FilterResults PerformFiltering(ICharSequence constraint);

		protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

		public void InvokeFilter(ICharSequence constraint) => InvokeFilter(constraint, null);

		internal void InvokeFilter(ICharSequence constraint, Action<int> complete)
		{
			// PerformFiltering and PublishResults both run on the UI queue here, whereas Android
			// runs PerformFiltering on a worker thread and only PublishResults on the main thread.
			Device.Ui.Enqueue(() =>
			{
				var results = PerformFiltering(constraint);
				PublishResults(constraint, results);
				complete?.Invoke(results?.Count ?? -1);
			});
		}

		public class FilterResults : Java.Lang.Object
		{
			public int Count { get; set; }

			public Java.Lang.Object Values { get; set; }
		}
	}
}

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }

		public virtual void OnInvalidated() { }
	}
}
