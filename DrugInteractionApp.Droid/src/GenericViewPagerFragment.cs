/*
 * A fragment whose view comes entirely from a delegate given at construction, so pager pages can
 * be built from lambdas without a fragment class for each page.
 */
using System;
using Android.OS;
using Android.Views;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// A page of GenericFragmentPagerAdaptor: its view is what the page's delegate builds.
    /// </summary>
    public class GenericViewPagerFragment : Android.Support.V4.App.Fragment
    {
        private Func<LayoutInflater, ViewGroup, Bundle, View> _createView;

        public GenericViewPagerFragment(Func<LayoutInflater, ViewGroup, Bundle, View> createView)
        {
            _createView = createView;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The delegate gets the pager's inflater, container and saved state, and the view it
            // returns becomes the page.
            return _createView(inflater, container, savedInstanceState);
        }
    }
}
