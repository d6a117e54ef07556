/*
 * Launcher entry that opens the login screen and closes itself at once; NoHistory also keeps it
 * off the back stack.
 */
using Android.App;
using Android.Content;

namespace DrugInteractionApp.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, Exported = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            StartActivity(typeof(LogInActivity));
            Finish();
            
        }
    }
}
