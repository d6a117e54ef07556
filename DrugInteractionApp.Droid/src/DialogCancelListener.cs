/*
 * Cancel listener whose callback does nothing, so cancelling a dialog triggers no follow-up
 * action.
 */
using System;
using Android.Content;
using Java.Lang;

namespace DrugInteractionApp.Droid
{
    class DialogCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        public void OnCancel(IDialogInterface dialog)
        {

        }
    }
}
