using Android.App;
using Android.Support.V4.View;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Keeps the action bar's tab in step with the page the pager shows; selecting the tab makes the pager show
    /// its page (GetViewPageTab). tabSwitch tells which page is shown.
    /// </summary>
    public class ViewPageListenerForActionBar : ViewPager.SimpleOnPageChangeListener
    {
        private ActionBar _actionBar;

        public TabsSwitching tabSwitch;

        public ViewPageListenerForActionBar(ActionBar actionBar)
        {
            _actionBar = actionBar;
        }

        public override void OnPageSelected(int position)
        {
            switch (position)
            {
                case 0:
                    tabSwitch = TabsSwitching.FourthTab;
                    break;
                case 1:
                    tabSwitch = TabsSwitching.SecondTab;
                    break;
                case 2:
                    tabSwitch = TabsSwitching.ThirdTab;
                    break;
            }
            _actionBar.SetSelectedNavigationItem(position);
        }
    }
}
