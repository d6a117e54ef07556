// Stand-in for the Android Support v4 library's Android.Support.V4.View: ViewPager (pages from a PagerAdapter, the
// current one and its neighbours built as Android's populate() does, page-change listeners) and PagerAdapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidDevice;

namespace Android.Support.V4.View
{
	public class ViewPager : ViewGroup
	{
		readonly Dictionary<int, Android.Views.View> pages = new Dictionary<int, Android.Views.View>();
		IOnPageChangeListener listener;
		PagerAdapter adapter;
		int currentItem;
		bool populated;

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>Setting it fills the pages at the next layout, as Android does.</summary>
		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				adapter = value;
				pages.Clear();
				RemoveAllViews();
				populated = false;
				currentItem = 0;
				Device.RequestLayout();
			}
		}

		public int CurrentItem
		{
			get => currentItem;
			set => SetCurrentItem(value, true);
		}

		/// <summary>The view of the page shown, for the screen.</summary>
		internal Android.Views.View CurrentPage => pages.TryGetValue(currentItem, out var page) ? page : null;

		public void SetOnPageChangeListener(IOnPageChangeListener listener) => this.listener = listener;

		/// <summary>Shows a page: before the first layout it is only remembered; after, neighbours fill and listeners hear.</summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count == 0)
				return;
			item = Math.Max(0, Math.Min(adapter.Count - 1, item));
			if (!populated)
			{
				currentItem = item;
				return;
			}
			if (item == currentItem)
				return;
			currentItem = item;
			Populate();
			listener?.OnPageSelected(item);
		}

		internal override void PerformLayout()
		{
			if (adapter != null && !populated)
			{
				populated = true;
				Populate();
			}
			base.PerformLayout();
		}

		/// <summary>The current page first, then the one to its left, then to its right (Android's offscreen limit of 1).</summary>
		void Populate()
		{
			var wanted = new List<int> { currentItem };
			for (int i = currentItem - 1; i >= Math.Max(0, currentItem - 1); i--)
				wanted.Add(i);
			for (int i = currentItem + 1; i <= Math.Min(adapter.Count - 1, currentItem + 1); i++)
				wanted.Add(i);
			foreach (var position in wanted.Where(p => !pages.ContainsKey(p)))
			{
				var item = adapter.InstantiateItem(this, position);
				pages[position] = Children.FirstOrDefault(child => adapter.IsViewFromObject(child, item));
			}
		}

		public interface IOnPageChangeListener
		{
			void OnPageSelected(int position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public virtual void OnPageSelected(int position) { }
		}
	}

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
	}
}
