/*
 * Takes a new phone number with its country and, on the button's click, validates it and asks the
 * server to change the number for this device. Only a successful change finishes with Result.Ok.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Takes the new phone number and has the server move the installation to it; returns Result.Ok once the
    /// number is changed, so the caller resets the application.
    /// </summary>
    [Activity(Label = "Change Cell Number", Theme = "@android:style/Theme.Holo.Light", Exported = false)]
    public class ChangePhoneNumberActivity : PhoneNumberInputActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ChangePhoneNumber_Screen);
            // SetViewsReferences looks up the number box and country picker in the layout, so it
            // must run after SetContentView.
            SetViewsReferences();
            FindViewById<Button>(Resource.Id.btnChangeNumber).Click += ChangeNumber_Click;
        }

        private async void ChangeNumber_Click(object sender, EventArgs e)
        {
            HideKeyBoard();
            ProgressDialog progress = ProgressDialog.Show(this, "Please wait", "Changing phone number", true);
            // The progress dialog stays up during validation and is dismissed on each path before
            // any popup shows.
            PhoneValidationResult validation = await ValidatePhoneNumber();
            if (!validation.IsSuccessful)
            {
                progress.Dismiss();
                PopUp("Error", validation.Reason, "Ok");
                return;
            }
            // The number kept is the validated international form, not the raw typed text.
            PhoneNumber = validation.PhoneNumber;
            ActionToPerform action = await AuthenManager.ChangePhoneNumber(PhoneNumber, new DeviceManager().GetDeviceId());
            progress.Dismiss();
            if (action.IsSuccessful)
            {
                SetResult(Result.Ok);
                Finish();
            }
            else
            {
                // On failure the screen stays open so the user can correct the number and try
                // again.
                PopUp("Error", action.Error, "Ok");
            }
        }

        public override void OnBackPressed()
        {
            // Finishing without SetResult returns Android's default canceled result rather than
            // Result.Ok.
            Finish();
        }
    }
}
