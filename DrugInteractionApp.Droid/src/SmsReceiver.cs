using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrugInteractionApp.Droid
{
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new[] { "android.provider.Telephony.SMS_RECEIVED" }, Priority = 1000)]
    class SmsReceiver : BroadcastReceiver
    {
        public static readonly string IntentAction = "android.provider.Telephony.SMS_RECEIVED";
        // These are static so the state survives across receiver instances; it is set through the
        // internal properties below.
        static bool isNumberVerified = false;
        static bool isListenerActivated = false;
        static int code;
        static List<string> phoneNumbers;
        bool isAnyOtherNumber = false;
        bool isBroadcastAborted = false;

        /// <summary>
        /// Fires when SMS received if the listener is activated
        /// </summary>
        /// <param name="context"> Context provides details of the application case</param>
        /// <param name="intent"> Intent holds content to be sent to the background program </param>
        public override void OnReceive(Context context, Intent intent)
        {
            // Nothing is checked until IsListenerActivated is set, and intents with any other
            // action are skipped.
            if (!isListenerActivated || intent.Action != IntentAction)
                return;

            Bundle intentExtras = intent.Extras;
            if (intentExtras != null)
            {
                // The "pdus" extra holds one raw PDU per message, and each one is parsed inside
                // the loop.
                Java.Lang.Object[] pdusIntentObjects = (Java.Lang.Object[])intentExtras.Get("pdus");
                SmsMessage[] messages = new SmsMessage[pdusIntentObjects.Length];

                // Both flags are reset on every broadcast so that one batch does not affect the
                // next.
                isAnyOtherNumber = false;
                isBroadcastAborted = false;

                for (int i = 0; i < messages.Length; i++)
                {
                    messages[i] = SmsMessage.CreateFromPdu((byte[])pdusIntentObjects[i]);
                    // The compared length comes from the int code, so code 4821 gives 4 digits. A
                    // leading zero is not kept in an int, so 0123 is compared as 123.
                    int codeDigit = code.ToString().Length;
                    // "+" becomes "00", so "+441234" is matched as "00441234". PhoneNumbers
                    // entries must use the same 00 form.
                    var phoneNumber = messages[i].OriginatingAddress.Replace("+", "00");

                    var content = (messages[i].MessageBody).ToString().Trim();
                    // Only the last codeDigit characters of the body are compared. A body shorter
                    // than the code is compared whole.
                    if (content.Length >= codeDigit)
                        content = content.Substring((content.Length - codeDigit), codeDigit);
                    // Messages from one of the device's own numbers are held back from other
                    // receivers and checked against the code.
                    if (phoneNumber != null && phoneNumbers != null && phoneNumbers.Contains(phoneNumber)) //stop processing sms msg if it comes from an own number
                    {
                        InvokeAbortBroadcast();
                        isBroadcastAborted = true;
                        if (content == code.ToString())
                        {
                            isNumberVerified = true;
                        }
                    }
                    else if (phoneNumber != null && phoneNumbers != null) // makes sure another numbers are not aborted
                    {
                        isAnyOtherNumber = true;
                    }
                }
                // The broadcast was aborted for the whole batch, so messages from other numbers in
                // it are written to the inbox here.
                if (isAnyOtherNumber && isBroadcastAborted) // syncs msgs to inbox , skips number verfication msg if "isBrodaAbort".
                {
                    messages = messages.Where(x => !phoneNumbers.Contains(x.OriginatingAddress.Replace("+", "00"))).ToArray();
                    for (int i = 0; i < messages.Length; i++)
                    {
                        using (ContentResolver contentResolver = Application.Context.ContentResolver)
                        {
                            ContentValues values = new ContentValues();
                            // Type 1 marks the row as a received message, and it is stored unread.
                            values.Put("type", 1);
                            values.Put("read", false);
                            values.Put("body", messages[i].MessageBody);
                            values.Put("date", messages[i].TimestampMillis);
                            values.Put("address", messages[i].OriginatingAddress);
                            contentResolver.Insert(Android.Net.Uri.Parse("content://sms/inbox"), values);
                        }
                    }
                }
            }
        }

        internal static bool IsNumberVerified
        {
            get { return isNumberVerified; }
            set { isNumberVerified = value; }
        }

        /// <summary>
        /// Holds the Phone verfication code
        /// </summary>
        internal static int Code
        {
            set
            {
                code = value;
            }
        }

        /// <summary>
        ///  For Activating Listener to check number verification
        /// </summary>
        internal static bool IsListenerActivated
        {
            set
            {
                isListenerActivated = value;
            }
        }

        /// <summary>
        /// Holds the Phone numbers assocaited to Android device
        /// </summary>
        internal static List<string> PhoneNumbers
        {
            set
            {
                phoneNumbers = value;
            }
        }
    }
}
