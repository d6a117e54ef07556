/*
 * Broadcast receiver that reads the string extra named "key" from each intent it gets; no intent
 * filter is declared, so only broadcasts naming this class explicitly reach it.
 */
using Android.App;
using Android.Content;
using Android.Media;


using Android.OS;
using Android.Views;
using Android.Animation;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;

using static Android.Widget.AdapterView;
using Android.Net;
using PhoneNumbers;
using Application = Android.App.Application;
using Xamarin.Essentials;
using System.Security.Cryptography;


namespace DrugInteractionApp.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    public class SampleReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // GetStringExtra returns null when the extra is absent; a null intent would throw
            // here.
            var package = intent.GetStringExtra("key");
        }
    }
}
