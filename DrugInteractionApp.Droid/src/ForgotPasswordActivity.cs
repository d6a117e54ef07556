/*
 * An activity that adds nothing to the base when created. Pressing Back starts LogInActivity and
 * finishes this activity, so it does not stay on the back stack.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static Android.Widget.ImageView;
using Android.Content;

namespace DrugInteractionApp.Droid
{
    [Activity(Label = "ForgotPasswordActivity", Exported = true)]
    public class ForgotPasswordActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
        public override void OnBackPressed()
        {
            Intent intent = new Intent(this,typeof(LogInActivity));
            StartActivity(intent);
            Finish();
        }
    }
}
