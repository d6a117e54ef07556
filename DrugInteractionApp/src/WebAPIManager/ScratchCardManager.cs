/*
 * Sends a scratch card number to the server to either subscribe or only validate it, and turns
 * every outcome into an ActionToPerform telling the caller what to do next. The request carries
 * the application id, device id, installation GUID from the stored profile, card number and
 * SIM-changed flag. A valid reply may update the profile expiry date and leads to data download;
 * server or parse failures send the user back to card entry, and an exception leads to login.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using DrugInteractionApp.WebAPIModel;
using Newtonsoft.Json;
namespace DrugInteractionApp.WebAPIManager
{
    public class ScratchCardManager : BaseWebAPIManager
    {
        const string SCRATCH_CARD_SUBSCRIBE_ERROR = "SCR_CRD_SUB";

        public static async Task<ActionToPerform> SubscribeScratchCard(string cardNumber, string deviceId, bool isSubscribeRequest, bool isSimChanged)
        {
            ActionToPerform action = new ActionToPerform();

            DrugInteractionApp.WebAPIModel.ScratchCardResponseModel response;
            using HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = serverRootURL;
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            Guid g = Guid.Empty;
            // A missing or malformed profile GUID leaves g as Guid.Empty, which is still sent.
            Guid.TryParse(AppProfileViewModel.GetProfile().GUID, out g);

            ScratchCardRequestModel model = new ScratchCardRequestModel
            {
                ApplicationId = AppProfileViewModel.ApplicationId,
                DeviceIdentifier = deviceId,
                InstallationGuid = g,
                CardNumber = cardNumber,
                IsSIMChanged = isSimChanged
            };

            StringContent content = new StringContent(JsonConvert.SerializeObject(model));
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            try
            {
                HttpResponseMessage httpResponse;
                // isSubscribeRequest selects the endpoint; both endpoints get the same body.
                if (isSubscribeRequest)
                {
                    httpResponse = await httpClient.PostAsync("scratchcard/subscribedscratchcard", content);
                }
                else
                {
                    httpResponse = await httpClient.PostAsync("scratchcard/validatescratchcard", content);
                }

                if (httpResponse.IsSuccessStatusCode)
                {
                    string result = await httpResponse.Content.ReadAsStringAsync();
                    try
                    {
                        response = JsonConvert.DeserializeObject<ScratchCardResponseModel>(result);
                    }
                    catch (Exception)
                    {
                        HttpValidator errorGen = new HttpValidator();
                        action.SetAction(false, errorGen.GetError(SCRATCH_CARD_SUBSCRIBE_ERROR, true), RequiredAction.EnterScratchCard, false);
                        return action;
                    }

                    // If the body is the JSON literal null, response is null and reading IsValid
                    // throws, which the outer catch turns into a LogIn action.
                    if (response.IsValid)
                    {
                        // MinValue and MaxValue are treated as no date, leaving the stored expiry
                        // unchanged.
                        if (response.ExpiryDate != DateTime.MinValue && response.ExpiryDate != DateTime.MaxValue)
                        {
                            AppProfileViewModel.ExpiryDate = response.ExpiryDate;
                        }
                        // The last argument passes on the server's flag for whether the
                        // installation still needs verifying; every failure path passes false.
                        action.SetAction(true, "", RequiredAction.DownloadData, response.IsInstallationVerificationRequired);
                    }
                    else
                    {
                        action.SetAction(false, response.Error, RequiredAction.EnterScratchCard, false);
                    }
                }
                else
                {
                    HttpValidator errorGen = new HttpValidator();
                    action.SetAction(false, errorGen.GetError(httpResponse.ReasonPhrase, errorGen.IsServerError(httpResponse.StatusCode)), RequiredAction.EnterScratchCard, false);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                HttpValidator errorGen = new HttpValidator();
                string error = errorGen.GetError(msg, false);
                // Network and other exceptions send the user to log in rather than re-enter the
                // card.
                action.SetAction(false, error, RequiredAction.LogIn, false);
            }
            return action;
        }
    }
}
