/*
 * Asks the server whether fresh drug data is available and turns its reply into an
 * ActionToPerform: download, reset or nothing. It also converts a downloaded data set into
 * database models and hands them to the database layer. IsUpdateAvailable posts the installation's
 * id, version and last download date, and records the expiry date and the time of the check. On a
 * network failure it decides whether the app must reset, using IsResetRequired.
 * CheckUpdateIfRequired calls it only when IsUpdateCheckRequired agrees. All state is shared
 * through static members of AppProfileViewModel and DrugViewModel.IsDataLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using DrugInteractionApp.WebAPIModel;

using Newtonsoft.Json;
using SQLite.Net;
using DrugInteractionApp.WebAPIModel.JsonDataModel;
using DrugInteractionApp.Models;

namespace DrugInteractionApp.WebAPIManager
{
    /// <summary>
    /// All members are static, so the class keeps no state of its own between calls.
    /// </summary>
    public class DataUpdateManager : BaseWebAPIManager
    {
       
        /// <summary>
        /// Key handed to HttpValidator.GetError when a success reply cannot be deserialized into
        /// the expected model.
        /// </summary>
        private const string DATA_UPDATE_JSON_ERROR = "CHK_UP";

        public static InteractsResponseModel responseDummy;
        
        /// <summary>
        /// Returns an ActionToPerform and does not throw for the handled network and SQLite cases.
        /// The outer catch takes every exception type, so any other type returns the action in
        /// whatever state it had reached.
        /// </summary>
        public static async Task<ActionToPerform> IsUpdateAvailable(bool isSimChanged, bool isMultiThreadedPossible = true)
        {
            ActionToPerform action = new ActionToPerform();

            // A new client is made on each call and disposed when the method returns, through the
            // using declaration.
            using var httpClient = new HttpClient();
            httpClient.BaseAddress = BaseWebAPIManager.serverRootURL;
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            // If there is no profile, or its GUID fails to parse, TryParse leaves installationGuid
            // as Guid.Empty, and that value is sent.
            Guid installationGuid = Guid.Empty;
            string tmpGUID = "";
            AppProfileViewModel dManager = AppProfileViewModel.GetProfile();
            if (dManager != null)
            {
                tmpGUID = dManager.GUID;
            }
            Guid.TryParse(tmpGUID, out installationGuid);

            // LastDownloadDate is converted to UTC before serialization, so the server gets a time
            // that does not depend on the device's time zone.
            var updateRequestModel = new IsUpdateAvailableRequestModel()
            {
                AppId = AppProfileViewModel.ApplicationId,
                AppVersion = AppProfileViewModel.ApplicationVersion,
                InstallationGuid = installationGuid,
                IsSIMChanged = isSimChanged,
                LastDateModified = AppProfileViewModel.LastDownloadDate.ToUniversalTime()
            };

            var content = new StringContent(JsonConvert.SerializeObject(updateRequestModel));
            // Replaces the text/plain type that StringContent sets by default, so the server reads
            // the body as JSON.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            IsUpdateAvailableResponseModel responseModel;
            try
            {

                // The relative path is resolved against BaseAddress with normal Uri rules: if the
                // base has no trailing slash, its last segment is replaced rather than extended.
                using var response = await httpClient.PostAsync("update/isupdateavailable", content);

                if (response.IsSuccessStatusCode)
                {
                    // convert response from JSON to IsUpdateAvailableResponseModel
                    var responseContent = await response.Content.ReadAsStringAsync();
                    
                    #region deserialize response
                    // A body that fails to deserialize returns early with EnterScratchCard. The
                    // expiry date and the last-check date are then left unchanged.
                    try
                    {
                        responseModel = JsonConvert.DeserializeObject<IsUpdateAvailableResponseModel>(responseContent);
                    }
                    catch (Exception e)
                    {
                        HttpValidator httpValidator = new HttpValidator();
                        action.SetAction(false, httpValidator.GetError(DATA_UPDATE_JSON_ERROR, true), RequiredAction.EnterScratchCard);
                        ConsoleLogger.Output.Error("Checking update failed. Response JSON deserialize error.\n" + e.Message);
                        return action;
                    }
                    #endregion

                    #region process response
                    // When IsValid is false, the server's own Error text is passed straight to the
                    // caller with no required action.
                    if (responseModel.IsValid)
                    {
                        RequiredAction reqAction;
                        // An invalid installation takes priority: the action becomes
                        // ResetApplication even when IsUpdateAvailable is true.
                        if (!responseModel.IsInstallationValid)
                        {

                            ConsoleLogger.Output.Error("Installation is invalid. Reset Application");
                            // Set on the action before SetAction below, which reads action.Error
                            // back, so this message survives into the result.
                            action.Error = "Resetting Application. Please log in again to use CynoTo.";
                            
                            reqAction = RequiredAction.ResetApplication;
                        }
                        else
                        {
                            // A valid installation downloads only when the server reports an
                            // update.
                            reqAction = responseModel.IsUpdateAvailable ? RequiredAction.DownloadData : RequiredAction.None;
                        }

                        ConsoleLogger.Output.Info(String.Format("Update Check Response: \nIsInstallationValid: {0}\nIsVerificationRequired: {1}\nIsUpdateAvailable: {2}",
                            responseModel.IsInstallationValid, responseModel.IsInstallationVerificationRequired, responseModel.IsUpdateAvailable));

                        // Passing action.Error back keeps the reset message set above. For a valid
                        // installation it passes whatever a fresh ActionToPerform holds.
                        action.SetAction(responseModel.IsUpdateAvailable, action.Error, reqAction, responseModel.IsInstallationVerificationRequired);
                    }
                    else
                    {
                        // The server's Error text is logged and also passed back as the action's
                        // error.
                        ConsoleLogger.Output.Error("Checking update failed. RESPONSE ERROR: " + responseModel.Error);
                        action.SetAction(false, responseModel.Error, RequiredAction.None, false);
                    }
                    #endregion
                    
                    // WAIT UNTIL DRUG VIEW MODEL IS LOADED
                    if(isMultiThreadedPossible)
                    {
                        // The loop body is empty, so it polls the flag without pause on a
                        // thread-pool thread. The awaited task completes only once
                        // DrugViewModel.IsDataLoaded is true. CheckUpdateIfRequired passes false
                        // and skips this wait.
                        await Task.Run(()=>{
                            do
                            {
                            } while (!DrugViewModel.IsDataLoaded);    
                        });
                    }
                    
                    // Only the date parts are compared, so any time on the first or last
                    // representable day is treated as "no expiry sent" and is not stored. MinValue
                    // is also what a missing date deserializes to.
                    DateTime dt = responseModel.ExpiryDate.Date;
                    if (dt != DateTime.MinValue.Date && dt != DateTime.MaxValue.Date)
                    {
                        // code here if not MinValue or MaxValue
                        AppProfileViewModel.ExpiryDate = responseModel.ExpiryDate;
                    }
                    
                    // Recorded in local time after any success status, including replies whose
                    // IsValid is false.
                    AppProfileViewModel.LastUpdateCheckDate = DateTime.Now;
                    
                }
                else
                {
                    // The reason phrase is mapped to a user message. IsServerError tells GetError
                    // whether the status is a server-side one.
                    ConsoleLogger.Output.Error("Checking update failed. STATUS CODE: " + response.StatusCode.ToString());
                    HttpValidator httpValidator = new HttpValidator();
                    action.SetAction(false, httpValidator.GetError(response.ReasonPhrase, httpValidator.IsServerError(response.StatusCode)), RequiredAction.None);
                }
            }
            catch (Exception e)
            {
                // if it is a database exception, DO NOT check for reset and dont change the date of last checking update.
                if (e is SQLiteException)
                {
                    // This path skips the reset check, and the message tells the user that the
                    // date change failed.
                    ConsoleLogger.Output.Error("Database error occured while updating Last Update Date:\n"+e.Message);
                    action.SetAction(false, "Update date change failed.", RequiredAction.None);
                }
                else if (e is System.Net.WebException || e is TimeoutException || e is HttpRequestException || e is TaskCanceledException)
                {
                    #region RESET CHECK
                    // HttpClient timeouts surface as TaskCanceledException, so they also lead
                    // here. With no reachable server, the reset decision is based only on the
                    // local profile dates.
                    FuncResult result = IsResetRequired();
                    if (result.IsSuccessful)
                    {
                        string period;
                        int totalDays;
                        result.Reason = result.Reason.Trim();
                        
                        // Reason holds the day gap as text. For example, a Reason of "45" parses,
                        // and period becomes "45 days". Text that does not parse as an int falls
                        // back to "One Month".
                        period = int.TryParse(result.Reason, out totalDays) ? result.Reason + " days" : "One Month";

                        string exError = e.Message;
                        HttpValidator httpValidator = new HttpValidator();
                        string error = httpValidator.GetError(exError, false);

                        // The reset explanation is appended after the translated network error,
                        // separated by a blank line.
                        error += "\n\nApplication has to reset as data has not been updated for " + period + ".\nLog in to CynoTo after connecting to internet.";
                        
                        action.SetAction(false, error, RequiredAction.ResetApplication);
                    }
                    else
                    {
                        string exError = e.Message;
                        HttpValidator httpValidator = new HttpValidator();
                        string error = httpValidator.GetError(exError, false);
                        
                        // The network failure is reported, but no reset is requested because the
                        // last check is recent enough or no data exists.
                        action.SetAction(false, error, RequiredAction.None);
                    }
                    #endregion
                }
            }

            return action;
        }

        

        /// <summary>
        /// Succeeds only when local data exists and the last data-update check was more than 31
        /// days ago. For example, a gap of 32 days succeeds, with Reason "32". A gap of exactly 31
        /// days does not.
        /// </summary>
        private static FuncResult IsResetRequired()
        {
            FuncResult result = new FuncResult();

            AppProfileViewModel profModel = AppProfileViewModel.GetProfile();

            DateTime dtUpdateCheck = profModel.DataUpdateCheck;
            // Both dates are cut to midnight, so time of day is ignored and TotalDays is always a
            // whole number. Its ToString therefore has no decimals.
            TimeSpan updateCheckDue = DateTime.Now.Date - dtUpdateCheck.Date;

            if (profModel.IsDataExist && updateCheckDue.TotalDays > 31)
            {
                result.IsSuccessful = true;
                result.Reason = updateCheckDue.TotalDays.ToString();
            }
            else
            {
                result.IsSuccessful = false;
            }

            return result;
        }

        /// <summary>
        /// Gates IsUpdateAvailable behind IsUpdateCheckRequired and passes false so the call does
        /// not wait for DrugViewModel to load. When no check is due, it returns a no-update action
        /// with an empty error.
        /// </summary>
        public static async Task<ActionToPerform> CheckUpdateIfRequired(bool isSimChanged, int appVersion = 0)
        {
            ActionToPerform action = new ActionToPerform();

            if (DataUpdateManager.IsUpdateCheckRequired(appVersion))
            {

                action = await DataUpdateManager.IsUpdateAvailable(isSimChanged, false);

            }
            else
            {
                action.SetAction(false, "", RequiredAction.None);
            }

            return action;
        }

        /// <summary>
        /// True only when local data exists and at least one holds: the days since the last check
        /// exceed the configured interval, the given appVersion differs from the current one, or
        /// the expiry prompt reports a negative day count for a real stored expiry date. For
        /// example, with an interval of 7 and a last check 8 days ago, 8 &gt; 7 returns true.
        /// </summary>
        public static bool IsUpdateCheckRequired(int appVersion = 0)
        {
            AppProfileViewModel profModel = AppProfileViewModel.GetProfile();

            DateTime dtUpdateCheck = profModel.DataUpdateCheck;
            TimeSpan updateCheckDue = DateTime.Now.Date - dtUpdateCheck.Date;

            int daysBeforeExpiry = 0;
            // The method's return value is ignored. Only the out value is used, and a negative
            // value enables the expiry branch below.
            AppProfileViewModel.IsExpiryPromptRequired(out daysBeforeExpiry);
            int checkInterval = AppProfileViewModel.GetUpdateCheckInterval();
            // An appVersion of 0 means none was given and never counts as updated. For example, 12
            // against a current 11 gives true, and 11 against 11 gives false.
            bool isAppVersionUpdated = appVersion == 0 ? false : appVersion == AppProfileViewModel.ApplicationVersion ? false : true;

            bool isValidExpiryDueDate = false;
            // The stored expiry date only counts when it is a real date and not the MinValue or
            // MaxValue placeholder, using the same date-only test as in IsUpdateAvailable.
            if (daysBeforeExpiry < 0)
            {
                DateTime dt = AppProfileViewModel.ExpiryDate.Date;
                if (dt != DateTime.MinValue.Date && dt != DateTime.MaxValue.Date)
                {
                    // code here if not MinValue or MaxValue
                    isValidExpiryDueDate = true;
                }
            }

            if (profModel.IsDataExist 
                && (updateCheckDue.TotalDays > checkInterval
                || isAppVersionUpdated
                || (daysBeforeExpiry < 0 && isValidExpiryDueDate)))
                return true;

            return false;
        }
        
        
        /// <summary>
        /// Each set is mapped into its DAL type in turn, then the source list is cleared and its
        /// reference dropped, so memory held by earlier sets can be reclaimed while later ones are
        /// mapped. The finished model goes to UpdateDatabaseAsync, whose FuncResult is returned.
        /// </summary>
        public static async Task<FuncResult> UpdateDataAsync(JsonDataModel updatedJson)
        {
            ConsoleLogger.Output.Info("Converting JsonDataModel to InteractsResponseModel");
            
            InteractsResponseModel model = new InteractsResponseModel();
            
            // convert JsonDataModel to InteractsResponseModel
            
            var brandGenericSets = updatedJson.BrandGenerics;
            // All eleven list properties read here must be non-null. A LINQ query over a null
            // source throws ArgumentNullException when ToList runs.
            var itemSets = updatedJson.Items;
            var itemPriceSets = updatedJson.ItemPrices;
            var categorySets = updatedJson.Categories;
            var itemCategorySets = updatedJson.ItemCategories;
            var interactionMasterSets = updatedJson.InteractionMasters;
            var interactionDetailSets = updatedJson.InteractionDetails;
            var dataSubsetSets = updatedJson.DataSubsets;
            var prescriptionSets = updatedJson.Prescriptions;
            var prescriptionTypeSets = updatedJson.PrescriptionTypes;
            var adBrandSets = updatedJson.AdBrands;

            // Null and empty text both become "", so the model never holds a null message.
            model.Message = String.IsNullOrEmpty(updatedJson.StartupMessage) ? "" : updatedJson.StartupMessage;
            model.FreeDataMessage = updatedJson.FreeDataMessage == null ? "" : updatedJson.FreeDataMessage;
            model.InteractionAdditionalInfo = updatedJson.InteractionAdditionalInfo == null ? "" : updatedJson.InteractionAdditionalInfo;
            // Copied unchanged. No range check is done on the interval here.
            model.UpdateCheckInterval = updatedJson.UpdateCheckInterval;
            
            ConsoleLogger.Output.Info("List BrandGenerics");
            model.BrandGenerics = (from x in brandGenericSets
                                   select new DAL.BrandGeneric()
                                   {
                                       // Single-letter fields are copied onto named DAL
                                       // properties. These assignments must stay aligned with the
                                       // incoming JSON model's fields.
                                       BrandGenericId = x.a,
                                       BrandId = x.b,
                                       GenericId = x.c,
                                       DataSubsetId = x.d
                                   }
                                   ).ToList();
            // These lists are the same objects that updatedJson refers to, so Clear also empties
            // them in the caller's JsonDataModel.
            brandGenericSets.Clear();
            brandGenericSets = null;

            ConsoleLogger.Output.Info("List Categories");
            model.Categories = (from x in categorySets
                                select new DAL.Category()
                                {
                                    CategoryId = x.a,
                                    CategoryName = x.b
                                }
                                ).ToList();
            categorySets.Clear();
            categorySets = null;
            
            ConsoleLogger.Output.Info("List DataSubsets");
            model.DataSubsets = (from x in dataSubsetSets
                                 select new DAL.DataSubset()
                                 {
                                     // Letters do not follow the property order. For example, the
                                     // name comes from c and the currency from d, while the
                                     // last-updated date comes from e.
                                     DataSubsetId = x.a,
                                     DataSetId = x.b,
                                     DataSubsetCurrency = x.d,
                                     DataSubsetName = x.c,
                                     DateCreated = x.i,
                                     DateModified = x.j,
                                     DateLastUpdated = x.e,
                                     DatePublished = x.f,
                                     isDisabled = x.h,
                                     Remarks = x.g,
                                 }
                                ).ToList();
            dataSubsetSets.Clear();
            dataSubsetSets = null;
            
            ConsoleLogger.Output.Info("List InteractionDetails");
            model.InteractionDetails = (from x in interactionDetailSets
                                        select new DAL.InteractionDetail()
                                        {
                                            GenericId = x.c,
                                            InteractionDetailId = x.a,
                                            InteractionGroup = x.d,
                                            InteractionMasterId = x.b
                                        }
                                       ).ToList();
            interactionDetailSets.Clear();
            interactionDetailSets = null;
            
            ConsoleLogger.Output.Info("List InteractMasters");
            model.InteractionMasters = (from x in interactionMasterSets
                                        select new DAL.InteractionMaster()
                                        {
                                            // Severity is read from b and Effect from c, so the
                                            // letters do not match the property order here either.
                                            InteractionMasterId = x.a,
                                            Effect = x.c,
                                            Severity = x.b,
                                            Management = x.e,
                                            Mechanism = x.d,
                                            BookReference = x.f,
                                            AdditionalInfo = x.g
                                        }
                                       ).ToList();
            interactionMasterSets.Clear();
            interactionMasterSets = null;

            ConsoleLogger.Output.Info("List ItemCategories");
            model.ItemCategories = (from x in itemCategorySets
                                    select new DAL.ItemCategory()
                                    {
                                        ContentId = x.c,
                                        ItemCategoryId = x.a,
                                        TherapeuticId = x.b,
                                        DrugCategoryId = x.d,
                                        IsBrandwise = x.e
                                    }
                                   ).ToList();
            itemCategorySets.Clear();
            itemCategorySets = null;
            
            ConsoleLogger.Output.Info("List ItemPrices");
            model.ItemPrices = (from x in itemPriceSets
                                select new DAL.ItemPrice()
                                {
                                    // Prices are spread over c, d and e for trade, retail and
                                    // in-patient. The auto-update flag comes from f.
                                    ItemPriceId = x.a,
                                    AutoUpdatePrice = x.f,
                                    DataSubsetId = x.g,
                                    InPatientPrice = x.e,
                                    ItemId = x.b,
                                    RetailPrice = x.d,
                                    TradePrice = x.c
                                }
                               ).ToList();
            itemPriceSets.Clear();
            itemPriceSets = null;

            ConsoleLogger.Output.Info("List Items");
            model.Items = (from x in itemSets
                           select new DAL.Item()
                           {
                               // RegistrationNumber is read from e, DosageForm from f, Strength
                               // from h and PackSize from i, so edits must follow the letters
                               // rather than the property order.
                               ItemId = x.a,
                               CompanyId = x.b,
                               BrandId = x.c,
                               BrandExtension = x.d,
                               DosageForm = x.f,
                               DosageFormExtension = x.g,
                               ItemCategoryId = x.j,
                               PackSize = x.i,
                               RegistrationNumber = x.e,
                               Strength = x.h
                           }
                          ).ToList();
            itemSets.Clear();
            itemSets = null;

            ConsoleLogger.Output.Info("List Prescriptions");
            model.Prescriptions = (from x in prescriptionSets
                                   select new DAL.Prescription()
                                   {
                                       ItemCategoryId = x.b,
                                       PrescriptionId = x.a,
                                       PrescriptionText = x.d,
                                       PrescriptionTypeId = x.c
                                   }
                                  ).ToList();
            prescriptionSets.Clear();
            prescriptionSets = null;

            ConsoleLogger.Output.Info("List PrescriptionTypes");
            model.PrescriptionTypes = (from x in prescriptionTypeSets
                                       select new DAL.PrescriptionType()
                                       {
                                           PrescriptionTypeId = x.a,
                                           TypeColour = x.d,
                                           TypeName = x.b,
                                           TypeSequence = x.c
                                       }
                                      ).ToList();
            prescriptionTypeSets.Clear();
            prescriptionTypeSets = null;
            
            ConsoleLogger.Output.Info("List AdBrands");
            model.AdBrands = (from x in adBrandSets
                              select new DAL.AdBrand()
                              {
                                  ContentId = x.a,
                                  FileName = x.b,
                                  CompanyId = x.c,
                                  BrandId = x.d,
                                  DataSubsetId = x.e,
                              }
                             ).ToList();
            adBrandSets.Clear();
            adBrandSets = null;
            
            // Clears only the local parameter. The caller's reference is unaffected, though its
            // lists have already been emptied above.
            updatedJson = null;
            
            ConsoleLogger.Output.Info("Starting UpdateDatabaseAsync");
            // There is no try block, so exceptions from the database update propagate to the
            // caller of UpdateDataAsync.
            return await DAL.Database.UpdateDatabaseAsync(model);
        }
    }
}
