using System;
using System.Linq;
using System.Threading.Tasks;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.WebAPIModel;
using PhoneNumbers;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Verifies the phone number by SMS: the server sends a code from one of its dedicated numbers, SmsReceiver
    /// watches for it, and the outcome goes back to the server.
    /// </summary>
    public class VerifyPhoneNumManager_Droid
    {
        /// <summary>
        /// The preference key for the numbers the verification SMS come from.
        /// </summary>
        public static readonly string phoneNumberTitle = "VerificationSmsNumbers";

        /// <summary>
        /// Asks for a code, waits as long as the server says the SMS may take for SmsReceiver to see it, and
        /// reports the outcome; successful when the code arrived and the server took the report.
        /// </summary>
        public async Task<ActionToPerform> VerifyAsync(string phoneNumber)
        {
            ActionToPerform action = new ActionToPerform();
            VerificationManager verificationManager = new VerificationManager();
            PhoneNumVerResponseModel response = await verificationManager.RequestVerificationCode(phoneNumber, GetCountryCode(phoneNumber));
            if (!response.IsValid)
            {
                action.SetAction(false, response.Error);
                return action;
            }

            SmsReceiver.IsNumberVerified = false;
            SmsReceiver.Code = response.Code;
            SmsReceiver.PhoneNumbers = (response.DedicatedNumbers ?? Enumerable.Empty<string>().ToList()).Select(x => x.Replace("+", "00")).ToList();
            SmsReceiver.IsListenerActivated = true;
            DateTime end = DateTime.Now.AddSeconds(response.EstimatedTime);
            while (!SmsReceiver.IsNumberVerified && DateTime.Now < end)
            {
                await Task.Delay(500);
            }
            SmsReceiver.IsListenerActivated = false;

            bool isVerified = SmsReceiver.IsNumberVerified;
            action = await verificationManager.SubmitVerification(isVerified);
            if (!isVerified)
            {
                action.SetAction(false, string.Format("Phone number verification failed.{0}The code sent to {1} did not arrive.", Environment.NewLine, phoneNumber));
            }
            return action;
        }

        /// <summary>
        /// The dialling code of an international number, or null.
        /// </summary>
        private static string GetCountryCode(string phoneNumber)
        {
            try
            {
                return PhoneNumberUtil.GetInstance().Parse(phoneNumber, null).CountryCode.ToString();
            }
            catch (NumberParseException)
            {
                return null;
            }
        }
    }
}
