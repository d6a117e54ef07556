/*
 * Keeps a list of pages, each a GenericViewPagerFragment wrapping a view-building delegate.
 * Callers add pages with AddFragmentView, and the pager reads Count and GetItem from that same
 * list.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Pages made from delegates: each one builds its page's view when the pager creates the page.
    /// </summary>
    public class GenericFragmentPagerAdaptor : FragmentPagerAdapter
    {
        private List<Android.Support.V4.App.Fragment> _fragments = new List<Android.Support.V4.App.Fragment>();

        public GenericFragmentPagerAdaptor(Android.Support.V4.App.FragmentManager fragmentManager) : base(fragmentManager)
        {
        }

        public override int Count
        {
            get { return _fragments.Count; }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // The position must be below Count, or the list indexer throws.
            return _fragments[position];
        }

        /// <summary>
        /// Pages appear in the order they are added.
        /// </summary>
        public void AddFragmentView(Func<LayoutInflater, ViewGroup, Bundle, View> createView)
        {
            _fragments.Add(new GenericViewPagerFragment(createView));
        }
    }
}
