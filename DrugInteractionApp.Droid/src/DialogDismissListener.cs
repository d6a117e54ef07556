/*
 * Dismiss listener whose callback does nothing, so dismissing a dialog triggers no follow-up
 * action.
 */
using System;
using Android.Content;
using Java.Lang;

namespace DrugInteractionApp.Droid
{
    class DialogDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        public void OnDismiss(IDialogInterface dialog)
        {

        }
    }
}
