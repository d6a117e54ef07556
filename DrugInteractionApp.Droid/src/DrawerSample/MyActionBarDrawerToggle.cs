/*
 * Wraps the support-library drawer toggle so other code can subscribe to the drawer opening and
 * closing as events. Each event is raised after the base toggle has handled the change.
 */
using System;
using Android.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace DrawerSample
{
    /// <summary>
    /// The main screen's drawer toggle; it tells its listeners when the drawer has opened or closed.
    /// </summary>
    public class MyActionBarDrawerToggle : Android.Support.V4.App.ActionBarDrawerToggle
    {
        public event EventHandler DrawerClosed;
        public event EventHandler DrawerOpened;

        /// <summary>
        /// Every argument goes to the base toggle: the drawer icon and the accessibility texts for
        /// the open and closed states.
        /// </summary>
        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, drawerImageRes, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);
            // With no subscribers the event is null, and the ?. call skips raising it.
            DrawerClosed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            DrawerOpened?.Invoke(this, EventArgs.Empty);
        }
    }
}
