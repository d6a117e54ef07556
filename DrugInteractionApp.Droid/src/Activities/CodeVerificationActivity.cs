using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;

namespace DrugInteractionApp.Droid.Activities
{
    /// <summary>
    /// Verifies the phone number in the "PhoneNumber" extra (or the profile's) by SMS, then returns the outcome
    /// as the JSON of an ActionToPerform in the "VerifyActionResult" extra. A failure is shown before returning.
    /// </summary>
    [Activity(Label = "Phone Verification", Theme = "@android:style/Theme.Holo.Light", Exported = false)]
    public class CodeVerificationActivity : BaseActivity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CodeVerification_Screen);
            string phoneNumber = Intent.GetStringExtra("PhoneNumber");
            phoneNumber = string.IsNullOrWhiteSpace(phoneNumber) ? AppProfileViewModel.PhoneNumber : phoneNumber;
            FindViewById<TextView>(Resource.Id.txtVerificationStatus).Text = GetVerificationText(phoneNumber);

            ActionToPerform result = await new VerifyPhoneNumManager_Droid().VerifyAsync(phoneNumber);
            if (result.IsSuccessful)
            {
                // The number is verified on the SIM in the phone now, which becomes the stored one.
                LastSIMSerialNumber = new DeviceManager().SimSerialNumber;
                IsSIMChanged = false;
                ReturnResult(result);
            }
            else
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle("Verification Failed");
                alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                alert.SetMessage(result.Error);
                alert.SetCancelable(false);
                alert.SetButton("Ok", (s, e) => ReturnResult(result));
                alert.Show();
            }
        }

        private void ReturnResult(ActionToPerform result)
        {
            Intent data = new Intent();
            data.PutExtra("VerifyActionResult", JsonConvert.SerializeObject(result));
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
