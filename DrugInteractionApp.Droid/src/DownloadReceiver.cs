/*
 * Listens for the system download-complete broadcast and forwards the intent to
 * BaseActivity.HandleDownload; it does nothing when the receiving context is not a BaseActivity or
 * the intent is null.
 */
using Android.OS;
using Android.App;
using Android.Views;
using Android.Media;
using Android.Content;
using Android.Animation;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;

namespace DrugInteractionApp.Droid
{
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new[] { "android.intent.action.DOWNLOAD_COMPLETE" }, Priority = 1000)]
    class DownloadReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The as cast gives null for any other context type, and the broadcast is then
            // dropped.
            BaseActivity baseActivity = context as BaseActivity;
            if (baseActivity != null && intent != null)
            {
                baseActivity.HandleDownload(intent);
            }
        }
    }
}
