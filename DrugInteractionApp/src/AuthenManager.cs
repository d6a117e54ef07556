/*
 * Wraps the server's login, account-creation, installation-status and number-change endpoints in
 * static async calls that each return an ActionToPerform carrying a success flag, a message and
 * the next RequiredAction step. Each call builds its request from its parameters plus values read
 * from AppProfileViewModel. It sends the request with a new HttpClient rooted at the inherited
 * serverRootURL and maps the outcome onto that action. Transport exceptions, error status codes
 * and unreadable bodies are turned into user-facing text by HttpValidator.GetError. LogInAsync and
 * RegisterAsync write the server's installation GUID into the stored profile, and the installation
 * and change-number calls read it back.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using DrugInteractionApp.ViewModel;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.WebAPIModel;



namespace DrugInteractionApp
{
	/// <summary>
	/// Static calls for the phone-number authentication endpoints; each one returns an
	/// ActionToPerform telling the UI what to do next.
	/// </summary>
	public class AuthenManager:BaseWebAPIManager
	{
		// error replacement variables
		private const string LOG_IN_RESPONSE_JSON_ERROR = "AUTH_MGR_VER";
		/// <summary>
		/// Each code becomes the "Details" text under the try-later message when a response body
		/// cannot be parsed: the login code in LogInAsync, this one in RegisterAsync and the next
		/// in ChangePhoneNumber.
		/// </summary>
		private const string REG_RESPONSE_JSON_ERROR = "AUTH_MGR_REG";
		private const string CHG_NUM_RESPONSE_JSON_ERROR = "AUTH_MGR_CHG";

		/// <summary>
		/// Outcome: a scratch card that is valid leads to download, verified info leads to
		/// scratch-card entry, anything else leads to account creation. Every failure returns
		/// LogIn.
		/// </summary>
		public async static Task<ActionToPerform> LogInAsync(string phoneNumber, string deviceId, bool isSimChanged, string deviceInfo)
		{
			// Every path below sets this object through SetAction before it is returned, so its
			// defaults never reach the caller on their own.
			ActionToPerform action = new ActionToPerform ();

			// The application id and version come from static profile values, and the phone number
			// is sent as AuthenId.
			AuthPhNumRequestModel model = new AuthPhNumRequestModel()
			{ 
				ApplicationId = AppProfileViewModel.ApplicationId, 
				AppVersion = AppProfileViewModel.ApplicationVersion,
				AuthenId = phoneNumber,
				DeviceId = deviceId,
				IsSIMChanged = isSimChanged,
				DeviceInfo = deviceInfo
			};

			string jsonRequest = JsonConvert.SerializeObject(model);
			// This log call runs before the try block, so if it throws, the exception leaves the
			// method as a faulted task instead of becoming a LogIn action.
			ConsoleLogger.Output.Info("Login Info "+jsonRequest);
			// The content is created outside the try so that the finally block can dispose it on
			// every path.
			StringContent requestContent = new StringContent (jsonRequest);

			AuthPhNumResponseModel responseData;
			//ref: http://forums.xamarin.com/discussion/24227/httpclient-getasync-with-windows-phone-8-1-windows-8-1
			HttpClient loginClient = new HttpClient();


			try
			{
				// The relative path "authen/authenNumber" in PostAsync is resolved against this
				// base address.
				loginClient.BaseAddress = serverRootURL;
				loginClient.DefaultRequestHeaders.Add("Accept", "application/json");
				requestContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");


				// The content type is set on the request body here because the Accept header alone
				// does not describe what is sent.
				using (HttpResponseMessage response = await loginClient.PostAsync("authen/authenNumber", requestContent))
                {

					// Any 2xx status counts as success here, unlike the installation calls further
					// down.
					if (response.IsSuccessStatusCode == true)
					{
						string responseDataString = await response.Content.ReadAsStringAsync();
						try{
							// A parse failure returns at once, and the finally block still
							// disposes the client and the content.
							responseData = JsonConvert.DeserializeObject<AuthPhNumResponseModel>(responseDataString);
						}
						catch(System.Exception) {
							HttpValidator httpValidator = new HttpValidator ();
							action.SetAction (false, httpValidator.GetError(LOG_IN_RESPONSE_JSON_ERROR, true), RequiredAction.LogIn);
							return action;
						}


						if (responseData.IsValid == true) {
							// The server GUID is stored before the next step is chosen, so later
							// installation calls can use it.
							if (responseData.GUID != Guid.Empty) {
								AppProfileViewModel.SetGUID (responseData.GUID.ToString(), false);
							}
							// Trace: IsInfoVerified true with IsScratchCardValid false gives
							// EnterScratchCard, IsScratchCardValid true gives DownloadData
							// whatever the other flag is, and both false gives CreateAccount.
							if (responseData.IsInfoVerified == true || responseData.IsScratchCardValid == true) {
								if (responseData.IsScratchCardValid == true) {
									action.SetAction (true, "", RequiredAction.DownloadData);
								} else {
									action.SetAction (true, "", RequiredAction.EnterScratchCard);
								}
							} else {
								action.SetAction (true, "", RequiredAction.CreateAccount);
							}

							// This is set after SetAction, because SetAction resets the flag to
							// false.
							action.IsVerificationRequired = responseData.IsInstallationVerificationRequired;

						} else {
							// The server's own Error string is passed through without being
							// wrapped by HttpValidator.
							action.SetAction (false, responseData.Error, RequiredAction.LogIn);
						}

						// The early return and the fall-through both end by returning the same
						// action.
						if (responseData.IsNumberExist == false) {
							return action;
						}

					}
					else
					{
						// Both this branch and the two exception handlers send the user back to
						// the LogIn step.
						HttpValidator httpValidator = new HttpValidator ();
						// Only status codes counted as server errors get the "try later" wording;
						// the others show their reason phrase as is.
						if(httpValidator.IsServerError(response.StatusCode))
						{
							response.ReasonPhrase = httpValidator.GetError (response.ReasonPhrase, true);
						}
						// For a 404 the bare reason phrase, such as "Not Found", is what reaches
						// the user.
						action.SetAction (false, response.ReasonPhrase, RequiredAction.LogIn);
					}
                }//using
			}
			catch (TaskCanceledException e)//System.Threading.Tasks)
			{
				// HttpClient raises TaskCanceledException when its timeout elapses, and it ends in
				// the same connection-failed wording as the general handler below.
				string eMessage = e.Message;
				HttpValidator errorGenerator = new HttpValidator ();
				eMessage = errorGenerator.GetError (eMessage);
				action.SetAction (false, eMessage, RequiredAction.LogIn);
			}
			catch (System.Exception ex)
			{
				string eMessage = ex.Message;
				HttpValidator errorGenerator = new HttpValidator ();
				eMessage = errorGenerator.GetError (eMessage);				
				action.SetAction (false, eMessage, RequiredAction.LogIn);
			}
			finally
			{
				// The finally block also runs after the early return inside the parse-failure
				// catch.
				loginClient.Dispose();
				loginClient = null;
				requestContent.Dispose ();
				requestContent = null;
			}
			return action;
		}


		/// <summary>
		/// On success the email and installation GUID are stored with IsDataExist false, and the
		/// next step is scratch-card entry.
		/// </summary>
		public async static Task<ActionToPerform> RegisterAsync(string phoneNumber, string deviceId, string deviceInfo, string firstName ="", string lastName = "", string profession = "", string email = "")
		{
            ActionToPerform action = new ActionToPerform();
            // This instance is replaced by the deserialised result before it is read.
            CreateAccountResponseModel responseData = new CreateAccountResponseModel();
            CreateAccountRequestModel createAccount = new CreateAccountRequestModel();

            createAccount.PhoneNumber = phoneNumber;
            createAccount.FirstName = firstName;
            createAccount.LastName = lastName;
            createAccount.Email = email;
            createAccount.Profession = profession;
            createAccount.DeviceId = deviceId;
            createAccount.DeviceInfo = deviceInfo;
            // Only the application id is taken from the profile here, and no version is sent.
            createAccount.ApplicationId = AppProfileViewModel.ApplicationId;

            using HttpClient registerClient = new HttpClient();

            // add JSON for request
            registerClient.BaseAddress = serverRootURL;
            // The client and the content are declared with using, so they are disposed when the
            // method returns.
            registerClient.DefaultRequestHeaders.Add("Accept", "application/json");

            using StringContent requestContent = new StringContent(JsonConvert.SerializeObject(createAccount));
            requestContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            try
            {
				using HttpResponseMessage response = await registerClient.PostAsync("authen/createaccount", requestContent);

                if (response.IsSuccessStatusCode == true)
                {
					string responseDataString = await response.Content.ReadAsStringAsync();

					try{
						responseData = JsonConvert.DeserializeObject<CreateAccountResponseModel>(responseDataString);
                    }
                    catch(System.Exception){
					    HttpValidator httpValidator = new HttpValidator();
						// An unreadable body sends the user to LogIn, while the other failures in
						// this method return CreateAccount.
						action.SetAction (false, httpValidator.GetError(REG_RESPONSE_JSON_ERROR, true), RequiredAction.LogIn);
                        return action;
                    }

					// A body of JSON null deserialises to null without throwing, so it is handled
					// apart from the parse failure.
					if (responseData != null)
					{
						if (responseData.IsValid == true)
						{

                            AppProfileViewModel profile = new AppProfileViewModel();
                            profile.Email = email;
                            // The installation GUID returned by the server is stored as a string,
                            // and ChangePhoneNumber later parses it back.
                            profile.GUID = responseData.installationGuid.ToString();
                            profile.IsDataExist = false;
							AppProfileViewModel.SetProfile (profile, false);

							// Here the verification flag is passed to SetAction directly, rather
							// than set on the action afterwards as in LogInAsync.
							action.SetAction (true, "", RequiredAction.EnterScratchCard, responseData.IsInstallationVerificationRequired);
						}
						else
						{
							action.SetAction (false, responseData.Error, RequiredAction.CreateAccount);
						}
					}
					else
					{
						HttpValidator httpValidator = new HttpValidator();
						// The fixed code "REGISTER_PH_NUMBER" is shown as the details under the
						// try-later message.
						action.SetAction (false, httpValidator.GetError("REGISTER_PH_NUMBER", true), RequiredAction.CreateAccount);
					}
                }
				else
				{
					HttpValidator httpValidator = new HttpValidator ();
					if(httpValidator.IsServerError(response.StatusCode))
					{
						response.ReasonPhrase = httpValidator.GetError (response.ReasonPhrase, true);
					}
					// An error status sends the user to LogIn, but a thrown exception below leaves
					// them on CreateAccount.
					action.SetAction (false, response.ReasonPhrase, RequiredAction.LogIn);
				}
            } //Try block ends
            catch (System.Exception ex)
            {
				HttpValidator httpValidator = new HttpValidator ();
				string message = httpValidator.GetError (ex.Message);
				action.SetAction (false, message, RequiredAction.CreateAccount);
            }//catch block ends

			return action;
		}

		/// <summary>
		/// Tells the server to mark this installation as unverified. With no stored GUID the URL
		/// ends in an empty segment.
		/// </summary>
		public async static Task<ActionToPerform> SetInstallationVerifiedFalse()
		{
			ActionToPerform action = new ActionToPerform ();
			using HttpClient httpClient = new HttpClient ();
			HttpValidator errorGen = new HttpValidator ();

			AppProfileViewModel profile = AppProfileViewModel.GetProfile ();
			// A null GUID is replaced with an empty string so that string.Format gets a value.
			string guid = (profile.GUID != null)? profile.GUID : "";


			httpClient.BaseAddress = serverRootURL;
			string url = string.Format ("installation/disable/{0}", guid);
			try
			{
				ConsoleLogger.Output.Info ("Requesting server to set installation as unverified.");
				using HttpResponseMessage responseMessage = await httpClient.GetAsync(url);
				// Only 200 counts as success here; other 2xx codes are reported as failures.
				if(responseMessage.StatusCode != System.Net.HttpStatusCode.OK)
				{
					ConsoleLogger.Output.Error ("Installation unverified status code: " + responseMessage.StatusCode.ToString());
					bool isServerError = errorGen.IsServerError (responseMessage.StatusCode);
					// The second argument chooses the wording. For example, a 503 gives "Request
					// can't be processed…" and a 404 gives "Internet connection failed…", each
					// followed by the reason phrase as details.
					action.SetAction (false, errorGen.GetError(responseMessage.ReasonPhrase, isServerError));
				}
				else
				{
					ConsoleLogger.Output.Info ("Installation unverified successfully");
					// Success carries no step, so the caller only checks the flag.
					action.SetAction (true);
				}
			}
			catch(Exception e)
			{
				ConsoleLogger.Output.Error ("Installation unverified error: " + e.Message);
				// A timeout or network failure is reported with the connection wording and the
				// exception message as details.
				action.SetAction (false, errorGen.GetError(e.Message));
			}
			return action;
		}

		/// <summary>
		/// The enabling counterpart of SetInstallationVerifiedFalse, under the same 200-only rule.
		/// </summary>
		public async static Task<ActionToPerform> SetInstallationVerifiedTrue()
		{
			ActionToPerform action = new ActionToPerform ();
			using HttpClient httpClient = new HttpClient ();
			HttpValidator errorGen = new HttpValidator ();

			AppProfileViewModel profile = AppProfileViewModel.GetProfile ();
			// The same empty-string substitution as the disable call keeps both URLs built the
			// same way.
			string guid = (profile.GUID != null)? profile.GUID : "";

			ConsoleLogger.Output.Info ("Requesting Server to Set Installation as verified");
			httpClient.BaseAddress = serverRootURL;
  			string url = string.Format ("installation/enable/{0}", guid);

  			try{
     			using HttpResponseMessage responseMessage = await httpClient.GetAsync(url);
				// The status is logged before it is checked, so it is logged for successful calls
				// as well as failed ones.
				ConsoleLogger.Output.Info("STATUS CODE: " + responseMessage.StatusCode.ToString());

				if(responseMessage.StatusCode != System.Net.HttpStatusCode.OK)
				{
					// Failures here are logged through Info, not Error, unlike the disable call.
					ConsoleLogger.Output.Info ("Installation verified set failed.");
					bool isServerError = errorGen.IsServerError (responseMessage.StatusCode);
					action.SetAction (false, errorGen.GetError(responseMessage.ReasonPhrase, isServerError));
				}
				else
				{
					ConsoleLogger.Output.Info ("Installation verified set successfully.");
					action.SetAction (true);
				}
			}
			catch(Exception e)
			{
				ConsoleLogger.Output.Info ("Installation verified set failed.\n" + e.Message);

				// Any exception, including a timeout, is turned into the connection-failed
				// message.
				action.SetAction (false, errorGen.GetError(e.Message));
			}
			return action;
		}

		/// <summary>
		/// Merges the stored installation with a new number. A GUID that does not parse is sent as
		/// Guid.Empty. Success asks for ResetApplication.
		/// </summary>
		public async static Task<ActionToPerform> ChangePhoneNumber(string phoneNumber, string deviceId)
		{
			ActionToPerform action = new ActionToPerform ();
			Guid guid = Guid.Empty;
			// A null stored GUID also makes TryParse return false, so the request carries
			// Guid.Empty in that case too.
			Guid.TryParse (AppProfileViewModel.GetProfile ().GUID, out guid);
			ChangeNumberRequestModel model = new ChangeNumberRequestModel();

			model.NewAuthenId = phoneNumber;
			model.DeviceId = deviceId;
			model.GUID = guid;
			model.AppId = AppProfileViewModel.ApplicationId;

			string jsonString = JsonConvert.SerializeObject(model);
			StringContent requestContent = new StringContent (jsonString);
			ChangeNumberResponseModel responseData;

			//ref: http://forums.xamarin.com/discussion/24227/httpclient-getasync-with-windows-phone-8-1-windows-8-1
			HttpClient changeNumberClient = new HttpClient();


			try
			{
				changeNumberClient.BaseAddress = serverRootURL;
				changeNumberClient.DefaultRequestHeaders.Add("Accept", "application/json");
				// As in LogInAsync, this content type on the body is what tells the server the
				// payload is JSON.
				requestContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

				using (HttpResponseMessage response = await changeNumberClient.PostAsync("changenumber/mergenumber", requestContent))
				{

					if (response.IsSuccessStatusCode == true)
					{
						string responseDataString = await response.Content.ReadAsStringAsync();
						try{
							responseData = JsonConvert.DeserializeObject<ChangeNumberResponseModel>(responseDataString);
						}
						catch(Exception){
							HttpValidator httpValidator = new HttpValidator ();
							// Every response-level failure in this method uses
							// RequiredAction.None, because no screen change follows a failed
							// merge.
							action.SetAction (false, httpValidator.GetError(CHG_NUM_RESPONSE_JSON_ERROR, true), RequiredAction.None);
							return action;
						}

						if (responseData.IsValid == true)
						{
							// A successful merge asks the caller to reset the application, not to
							// log in again.
							action.SetAction ( true, "", RequiredAction.ResetApplication);
						}
						else
						{
							action.SetAction (false, responseData.Error, RequiredAction.None);
						}

					}
					else
					{
						HttpValidator httpValidator = new HttpValidator ();
						// Unlike the other POST calls, every error status is wrapped here, and
						// IsServerError only chooses the wording.
						response.ReasonPhrase = httpValidator.GetError (response.ReasonPhrase, httpValidator.IsServerError(response.StatusCode));
						action.SetAction (false, response.ReasonPhrase, RequiredAction.None);
					}
				}//using
			}
			catch (TaskCanceledException e)//System.Threading.Tasks)
			{
				string eMessage = e.Message;
				HttpValidator errorGenerator = new HttpValidator ();
				eMessage = errorGenerator.GetError (eMessage);
				// The exception handlers call SetAction with no step, while the response failures
				// above pass None explicitly.
				action.SetAction (false, eMessage);
			}
			catch (Exception ex)
			{
				string eMessage = ex.Message;
				HttpValidator errorGenerator = new HttpValidator ();
				eMessage = errorGenerator.GetError (eMessage);				
				action.SetAction (false, eMessage);
			}
			finally
			{
				// The client and the content are disposed on every path, including the early
				// return after a parse failure.
				changeNumberClient.Dispose();
				changeNumberClient = null;
				requestContent.Dispose ();
				requestContent = null;
			}


			return action;
		}


		/// <summary>
		/// IgnoreCase lets the lowercase-only character classes in the pattern match upper-case
		/// addresses.
		/// </summary>
		private static FuncResult ValidateEmail(string email)
		{
			FuncResult funcResult = new FuncResult ();
			if (string.IsNullOrEmpty (email))
			{
				// A null or empty address fails before the regex runs, so the match never sees
				// null.
				funcResult.Failure ("Please enter an email address.");
				return funcResult;
			}

			string emailRegEx = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
			
			try {
				if (!System.Text.RegularExpressions.Regex.IsMatch (email,emailRegEx,
					System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					funcResult.Failure ("Please provide a valid email address.");
					return funcResult;
				}

				funcResult.Success ();
				return funcResult;

			}
			catch (Exception) {
				// Any exception from the match yields the fixed text "Exception" and not the
				// exception's message.
				funcResult.Failure ("Exception");
				return funcResult;
			}
		}

		/// <summary>
		/// Valid lengths are 6 to 32 inclusive; a null password throws.
		/// </summary>
		private static FuncResult ValidatePassword(string password)
		{
			FuncResult funcResult = new FuncResult ();
			// The result starts as success, and the two branches below only override it, so a
			// length of 6 to 32 returns it unchanged.
			funcResult.Success ();
			if (password.Length < 6)
			{
				// Trace: a 5-character password stops here. A 33-character one skips this branch
				// and fails in the next one.
				funcResult.Failure ("The password must have atleast 6 characters.");
			}
			else if (password.Length > 32)
			{
				funcResult.Failure ("The password must have atmost 32 charaacters.");
			}

			return funcResult;
		}

	}
}
