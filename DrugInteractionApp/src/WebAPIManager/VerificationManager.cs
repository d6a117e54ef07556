/*
 * Talks to the server's phone verification endpoints: one call requests an SMS code for a number,
 * the other reports whether the phone number was verified. Both build errors through
 * HttpValidator: from a fixed error code when the reply body cannot be parsed, from the reason
 * phrase on an HTTP error, and from the exception message when the request itself throws.
 * RequestVerificationCode returns the server model directly, while SubmitVerification wraps the
 * result in an ActionToPerform.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;

using DrugInteractionApp.WebAPIModel;
using System.Net;
using System;
using System.Text;

namespace DrugInteractionApp.WebAPIManager
{
    public class VerificationManager : BaseWebAPIManager
    {
        protected const string VERIFICATION_ERROR = "PH_NUM_VER_ERROR";
        protected const string SUBMIT_ERROR = "PH_NUM_VER_SUBMIT_ERROR";
        protected const string VERIFICATION_FAILED = "\nPhone number verification failed.";
        /// <summary>
        /// Relative path, resolved against serverRootURL, which each client uses as its
        /// BaseAddress.
        /// </summary>
        protected const string REQUEST_CODE_PATH = "verification/requestcode";

        /// <summary>
        /// Asks the server to send a verification code by SMS to the phone; the reply names the code, the numbers
        /// the SMS comes from and how many seconds it may take. A failed request comes back not valid, with the
        /// error to show.
        /// </summary>
        public async Task<PhoneNumVerResponseModel> RequestVerificationCode(string phoneNumber, string countryCode)
        {
            // Starts from a fresh model so every failure path returns it with only Error set.
            PhoneNumVerResponseModel response = new PhoneNumVerResponseModel();
            HttpValidator errorGen = new HttpValidator();
            PhoneNumVerRequestModel model = new PhoneNumVerRequestModel { PhoneNumber = phoneNumber, CountryCode = countryCode };
            try
            {
                using (HttpClient httpClient = new HttpClient { BaseAddress = serverRootURL })
                {
                    StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                    HttpResponseMessage httpResponse = await httpClient.PostAsync(REQUEST_CODE_PATH, content);
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        try
                        {
                            // A body that is the JSON literal null makes response null, so the
                            // caller can get null instead of a model.
                            response = JsonConvert.DeserializeObject<PhoneNumVerResponseModel>(await httpResponse.Content.ReadAsStringAsync());
                        }
                        catch (Exception)
                        {
                            response.Error = errorGen.GetError(VERIFICATION_ERROR, true);
                        }
                    }
                    else
                    {
                        response.Error = errorGen.GetError(httpResponse.ReasonPhrase, errorGen.IsServerError(httpResponse.StatusCode));
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the one-argument GetError, unlike the HTTP error path, which also passes
                // whether the status is a server error.
                response.Error = errorGen.GetError(ex.Message);
            }
            return response;
        }

        public async Task<ActionToPerform> SubmitVerification(bool isPhNumVerified)
        {
            ActionToPerform action = new ActionToPerform();
            SubmitVerificationResponseModel response = new SubmitVerificationResponseModel();
            using HttpClient httpClient = new HttpClient();
            HttpValidator errorGen = new HttpValidator();

            httpClient.BaseAddress = serverRootURL;
            // bool.ToString gives "True" or "False", so the path is, for example,
            // verification/isVerified/True.
            string url = string.Format("verification/isVerified/{0}", isPhNumVerified.ToString());
            try
            {
                using HttpResponseMessage httpResponse = await httpClient.GetAsync(url);
                // Only 200 counts as success here; any other status, including other 2xx codes,
                // goes to the error branch.
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    string result = await httpResponse.Content.ReadAsStringAsync();
                    try
                    {
                        // A null result throws on response.IsValid inside this try, so it is
                        // handled like unparseable JSON.
                        response = JsonConvert.DeserializeObject<SubmitVerificationResponseModel>(result);
                        if (!response.IsValid)
                        {
                            action.SetAction(false, response.Error, RequiredAction.None, false);
                        }
                        else
                        {
                            action.SetAction(true, "", RequiredAction.None, false);
                        }
                    }
                    catch (Exception)
                    {
                        HttpValidator valGen = new HttpValidator();
                        // Parse failures point the user to scratch card entry; every other outcome
                        // in this method uses RequiredAction.None.
                        action.SetAction(false, valGen.GetError(SUBMIT_ERROR, true), RequiredAction.EnterScratchCard, false);
                    }

                }
                else
                {
                    bool isServerError = errorGen.IsServerError(httpResponse.StatusCode);
                    action.SetAction(false, errorGen.GetError(httpResponse.ReasonPhrase, isServerError), RequiredAction.None, false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a failed connection, produce a failure with no follow-up
                // action.
                action.SetAction(false, errorGen.GetError(ex.Message, false), RequiredAction.None, false);
            }
            return action;
        }
    }
}
