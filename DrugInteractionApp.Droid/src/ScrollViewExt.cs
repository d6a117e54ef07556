/*
 * A ScrollView that reports every scroll position change to one optional listener, after the base
 * class has handled it. The three constructors mirror the platform's, so the view can be built in
 * code or inflated from XML.
 */
using Android.Widget;
using Android.Content;
using Android.Util;
using static Android.Widget.ImageView;

namespace DrugInteractionApp.Droid
{
    public class ScrollViewExt : ScrollView
    {
        public ScrollViewExt(Context context) : base(context)
        {

        }

        public ScrollViewExt(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public ScrollViewExt(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        private IScrollViewListener scrollViewListener = null;

        public void setScrollViewListener(IScrollViewListener scrollViewListener)
        {
            this.scrollViewListener = scrollViewListener;
        }

        protected override void OnScrollChanged(int x, int y, int oldx, int oldy)
        {
            base.OnScrollChanged(x, y, oldx, oldy);
            // With no listener set, scrolling behaves like a plain ScrollView.
            if (scrollViewListener != null)
            {
                scrollViewListener.OnScrollChanged(this, x, y, oldx, oldy);
            }
        }

    }
}
