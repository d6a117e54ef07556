/*
 * Auto-complete text box that records whether it has focus and consumes the release of the Back
 * key before the input method gets it; the key press itself still goes to the base handling.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DrugInteractionApp.Droid
{
    public class CustomAutoCompleteTextView : AutoCompleteTextView
    {

        private bool mIsKeyBoardVisible;

        /// <summary>
        /// These constructors match Android's view constructors; the (Context, IAttributeSet) form
        /// is used when inflating from layout XML.
        /// </summary>
        public CustomAutoCompleteTextView(Context context) : base(context)
        {

        }
        public CustomAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }
        public CustomAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            // Set after the base class processes the change: true on gaining focus, false on
            // losing it.
            mIsKeyBoardVisible = gainFocus;
        }

        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            // user has pressed Back key, so consume the event

            if (e.KeyCode == KeyEvent.KeyCodeFromString("KEYCODE_BACK") && e.Action == KeyEventActions.Up)
            {
                return true;
            }
            return base.OnKeyPreIme(keyCode, e);
        }
    }
}
