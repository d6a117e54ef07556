/*
 * Runs the phone-number login screen. On creation it opens the local SQLite database and records
 * device and SIM details. It then does one of three things: shows the login form, goes straight to
 * the main activity when the stored profile already has data, or logs in at once with the stored
 * number. A button or keyboard press validates the number on the thread pool, requires the terms
 * box, and hands off to Login, which stores the LogInAsync result in the action field.
 * SelectRequiredAction routes on that stored action, both right after login and when phone
 * verification returns through OnActivityResult, so action must be set before either runs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIManager;
using Newtonsoft.Json;
using PhoneNumberUtility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static DrugInteractionApp.AppProfileViewModel;
using static DrugInteractionApp.BaseController;
using static DrugInteractionApp.AuthenManager;
using AppResource = DrugInteractionApp.Droid.Resource;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Declaring ScreenSize and Orientation as handled keeps rotation from recreating the activity,
    /// so OnCreate and its database and login work do not rerun; AdjustResize shrinks the window
    /// when the keyboard opens, which drives OnGlobalLayout.
    /// </summary>
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation, Exported = false, Label = "", Theme = "@android:style/Theme.Holo.Light", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class LogInActivity : PhoneNumberInputActivity, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private Button logInBtn;

        private EditText passwordInput;

        private TextView messageBox;

        private FuncResult result;

        private ScrollView scrollView;

        /// <summary>
        /// True while a login attempt runs; logInBtn_Click ignores presses until it is reset, which
        /// both logInBtn_Click and Login do on every outcome.
        /// </summary>
        public bool IsLoginClicked { get; set; }

        /// <summary>
        /// Mirrors the terms checkbox, and is seeded from the IsForcedLogin extra so a screen that
        /// sends the user back here with "True" gets the box already ticked.
        /// </summary>
        private bool isTermsAgreed { get; set; }

        private string deviceId;

        private string deviceInfo;

        /// <summary>
        /// Result of the last LogInAsync call; SelectRequiredAction switches on this field's
        /// ActionDetail, not on the ActionToPerform passed to it.
        /// </summary>
        private ActionToPerform action;

        private CountryModel _selectedCountry;

        /// <summary>
        /// Combined with the app's personal folder in InitializeDatabase to form the database file
        /// path.
        /// </summary>
        private static string fileName = "DrugInteraction.db";

        private static string folderPath;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);

                Android.Util.Log.Info("CynoTo", "Login Activity on create.");
                // Database setup comes first, before device info and the profile checks below.
                InitializeDatabase();
                SetDeviceInfo();
                this.ActionBar.Hide();
                DrugInteractionApp.Droid.PhoneNumberDroid.AndroidResourceProvider.SetAsProvider();

                bool isLoginFromTermsOfUse = false;
                // The extra arrives as text; when it is absent isTermsAgreed keeps its default
                // false, and text that bool.TryParse cannot read also leaves both flags false.
                string isForcedLogin = Intent.GetStringExtra("IsForcedLogin");
                if (isForcedLogin != null)
                {
                    bool.TryParse(isForcedLogin, out isLoginFromTermsOfUse);
                    this.isTermsAgreed = isLoginFromTermsOfUse;
                }
                // A forced login shows the form even when the profile says login is not required.
                if (AppProfileViewModel.IsLoginRequired || isLoginFromTermsOfUse)
                {
                   Android.Util.Log.Info("CynoTo", "Log in is required");
                    bool result = SetLayout();
                    if (!result)
                    {
                        SIMErrorPopUp(false, true);
                    }
                }
                else
                {
                    // With login not required, existing data skips the form; without data the form
                    // is laid out and login starts immediately with the stored number, with no
                    // button press or terms check.
                    AppProfileViewModel appProfile = AppProfileViewModel.GetProfile();
                    if (appProfile.IsDataExist)
                    {
                        Android.Util.Log.Info("CynoTo", "Login is not required. Redirecting to Main Activity");
                        LaunchCynoTo();
                    }
                    else
                    {
                        bool result = SetLayout();
                        if (result)
                        {
                            PhoneNumber = AppProfileViewModel.PhoneNumber;
                            PhNumEditText = FindViewById<EditText>(Resource.Id.phoneNumber);
                            // Passing null makes Login open its own progress dialog; the returned
                            // task is not awaited, so OnCreate returns while login continues.
                            Login(null);
                        }
                        else
                        {
                            SIMErrorPopUp(false, false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception during startup, including database creation, ends in a popup while
                // the activity stays open.
                PopUp("LoginException", exception.Message, "OK");
            }
        }

        private void LaunchCynoTo()
        {
            // If login is not required
            // Start the main activity
            var intent = new Intent(this, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop); // This flag prevent user from back navigation to login activity
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Picks the SQLite platform by API level, so API 28 gets SQLitePlatformAndroidN and API 21
        /// the plain SQLitePlatformAndroid. It then sets the file path and creates the database
        /// synchronously on the calling thread, which from OnCreate is the UI thread.
        /// </summary>
        private static void InitializeDatabase()
        {
            folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                Database.DBPlatform = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroidN();
            }
            else
            {
                Database.DBPlatform = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid();
            }
            
            Database.FilePath = System.IO.Path.Combine(folderPath, fileName);
            Database.CreateDatabaseSync();
            
            Android.Util.Log.Info("CynoTo", "Database File Created.");
        }

        private void SetDeviceInfo()
        {
            // IsSIMChanged, set below, is later passed to LogInAsync by Login.
            CurrentAppVersion = AppProfileViewModel.ApplicationVersion;
            DeviceManager deviceManager = new DeviceManager();
            deviceId = deviceManager.GetDeviceId();
            deviceInfo = deviceManager.DeviceInfo;
            // The SIM seen first is kept; another one on a later start marks the SIM as changed until a
            // verification succeeds.
            if (LastSIMSerialNumber == "")
                LastSIMSerialNumber = deviceManager.SimSerialNumber;
            if (LastSIMSerialNumber != deviceManager.SimSerialNumber)
                IsSIMChanged = true;
        }

        /// <summary>
        /// Inflates the login layout and wires its views. The button and checkbox handlers are
        /// removed before being added, so calling this again does not make one tap fire twice.
        /// </summary>
        private bool SetLayout()
        {
            bool result = true;
            SetContentView(Resource.Layout.PhoneNoLogIn_Screen);
            SetViewsReferences();
            logInBtn = (Button)FindViewById(Resource.Id.loginBtn);
            if (logInBtn != null)
            {
                logInBtn.Click -= logInBtn_Click;
                logInBtn.Click += logInBtn_Click;
            }
            TextView txtTerms = FindViewById<TextView>(Resource.Id.txtTerms);
            if (txtTerms != null)
            {
                // LinkMovementMethod makes links inside the terms text tappable.
                txtTerms.MovementMethod = LinkMovementMethod.Instance;
            }
            CheckBox termsCheck = FindViewById<CheckBox>(Resource.Id.termsCheck);
            if (termsCheck != null)
            {
                termsCheck.Checked = isTermsAgreed;
                termsCheck.CheckedChange -= termsCheck_CheckedChange;
                termsCheck.CheckedChange += termsCheck_CheckedChange;
            }
            scrollView = FindViewById<ScrollView>(Resource.Id.scrlView);
            // The activity is its own global-layout listener, so every layout pass, such as the
            // keyboard resizing the window, calls OnGlobalLayout.
            scrollView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            // The label is set for the Go action, which PhNumEditText_EditorAction reacts to.
            PhNumEditText.SetImeActionLabel("LogIn", Android.Views.InputMethods.ImeAction.Go);
            PhNumEditText.EditorAction += PhNumEditText_EditorAction; 
            messageBox = (TextView)FindViewById(Resource.Id.messageBox);
            return result;
        }

        private bool IsSIMExist()
        {
            DeviceManager deviceManager = new DeviceManager();
            return true;
        }

        private void termsCheck_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            isTermsAgreed = e.IsChecked;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
        }

        /// <summary>
        /// The keyboard's Go key takes the same path as tapping the button; the null sender and
        /// args are not read.
        /// </summary>
        private void PhNumEditText_EditorAction(object sender, EditText.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Go)
            {
                logInBtn_Click(null, null);
            }
        }

        /// <summary>
        /// Runs after each layout pass and scrolls to the bottom so the button stays visible above
        /// the keyboard. Because FullScroll can also move focus, the view that had focus before the
        /// scroll gets it back; if none had focus, whatever gained it is cleared.
        /// </summary>
        public void OnGlobalLayout()
        {
            View view = Window.CurrentFocus;

            // Scroll to bottom
            scrollView.FullScroll(FocusSearchDirection.Down);

            // Move focus
            if (view != null)
            {
                view.RequestFocus();
            }
            else
            {
                if (Window.CurrentFocus != null)
                {
                    Window.CurrentFocus.ClearFocus();
                }
            }
        }

        /// <summary>
        /// Opens password recovery and finishes this activity, so back from there does not return
        /// here.
        /// </summary>
        private void BtnForgotPassword_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(ForgotPasswordActivity));
            StartActivity(intent);
            Finish();
        }
         
        /// <summary>
        /// Blocks re-entry, hides the keyboard and shows one progress dialog that either Login
        /// takes over or this method closes. On valid input it stores the number returned by
        /// validation, which Login then uses.
        /// </summary>
        private async void logInBtn_Click(object sender = null, EventArgs e = null)
        {
            if (!IsLoginClicked)
            {
                HideKeyBoard();
                IsLoginClicked = true;
                ProgressDialog loginProgress = ProgressDialog.Show(this, "Please wait", string.Format("Validating phone number"), true);
                // Validation runs on the thread pool; the await resumes on the UI thread, so the
                // dialogs and popups below run there.
                PhoneValidationResult phoneValidationResult = await Task.Run(() => ValidatePhoneNumber());
                if (phoneValidationResult.IsSuccessful)
                {
                    PhoneNumber = phoneValidationResult.PhoneNumber;
                    if (isTermsAgreed)
                    {
                        // Login changes the dialog's message and dismisses it on both success and
                        // failure.
                        await Login(loginProgress);
                    }
                    else
                    {
                        loginProgress.Hide();
                        loginProgress.Dismiss();
                        PopUp("Required",
                        "You must agree to Terms of Service first.",
                        "Ok");
                    }
                }
                else
                {
                    loginProgress.Hide();
                    loginProgress.Dismiss();
                    PopUp("Error",
                        phoneValidationResult.Reason,
                        "Ok");
                }
                // Reset here as well so a failed validation or unticked terms lets the user try
                // again.
                IsLoginClicked = false;
            }
        }

        /// <summary>
        /// Reuses the caller's dialog, updating its text on the UI thread, or opens its own. When
        /// verification is required and the next step is not account creation, it opens phone
        /// verification with IsForcedLogin and the number, and the outcome returns through
        /// OnActivityResult. Otherwise it routes at once with a new result marked successful, so
        /// the next screen depends only on action.ActionDetail. For example, CreateAccount with
        /// verification required skips verification and goes to registration.
        /// </summary>
        private async Task Login(ProgressDialog loginProgress = null)
        {
            if (loginProgress == null)
            {
                loginProgress = ProgressDialog.Show(this, "Please wait", string.Format("Logging in with\n{0}", PhoneNumber), true);
            }
            else
            {
                RunOnUiThread(() => loginProgress.SetMessage(string.Format("Logging in with\n{0}", PhoneNumber)));
            }
            action = await LogInAsync(PhoneNumber, deviceId, IsSIMChanged, deviceInfo);
            Android.Util.Log.Info("Login Info Data", PhoneNumber.ToString() + " " + deviceId.ToString() + " " + IsSIMChanged.ToString() + " " + deviceInfo.ToString());
            if (action.IsSuccessful)
            {
                var deviceManager = new DeviceManager();

                loginProgress.Hide();
                loginProgress.Dismiss();

                Dictionary<string, string> values = new Dictionary<string, string>(); // To pass key-value pair during switching to another activity
                if (action.IsVerificationRequired && action.ActionDetail != RequiredAction.CreateAccount)
                {
                    values.Add("IsForcedLogin", true.ToString());
                    values.Add("PhoneNumber", PhoneNumber);
                    VerifyPhoneNumberVC(PhoneNumber, null, values);
                }
                else
                {
                    ActionToPerform loginVerifyActionResult = new ActionToPerform();
                    loginVerifyActionResult.IsSuccessful = true;
                    SelectRequiredAction(loginVerifyActionResult);
                }
            }
            else
            {
                loginProgress.Hide();
                loginProgress.Dismiss();
                PopUp("Error", action.Error, "Ok");
            }
            IsLoginClicked = false;
        }

        /// <summary>
        /// Fetches a download token for this device, saves the phone number into the profile,
        /// closes its dialog and routes on the returned action. The FuncResult only reports whether
        /// the token call succeeded, and SelectRequiredAction shows its reason on failure. The
        /// local action hides the field, so the field keeps the login result.
        /// </summary>
        private async Task<FuncResult> DownloadData()
        {
            FuncResult result = new FuncResult();
            ProgressDialog downloadDataProgress = ProgressDialog.Show(this, "Downloading", "It may take few minutes.\nPlease be patient.", true);
            var action = await DataDownloadManager.GetDownloadToken(deviceId, 0, 0);
            ConsoleLogger.Output.Info("Here downloader", "CynoTo");
             AppProfileViewModel.PhoneNumber = PhoneNumber;
             downloadDataProgress.Hide();
             downloadDataProgress.Dismiss();
             if (action.IsSuccessful)
             {
                 Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                 result.Success();
                 // The outcome depends on what the download-token call returns: LogIn goes back to
                 // login, CreateAccount to registration, EnterScratchCard to the scratch card
                 // screen, CynoTo starts the native download, and None, Verification and any other
                 // value do nothing more here.
                 switch (action.ActionDetail)
                 {
                     case RequiredAction.None:
                         break;
                     case RequiredAction.Verification:
                         break;
                     case RequiredAction.LogIn:
                         keyValuePairs.Add("IsForcedLogin", true.ToString());
                         LaunchActivity(typeof(LogInActivity), keyValuePairs);
                         break;
                     case RequiredAction.CreateAccount:
                         LaunchActivity(typeof(RegisterActivity), null);
                         break;
                     case RequiredAction.EnterScratchCard:
                         keyValuePairs.Add("PhoneNumber", PhoneNumber);
                         LaunchActivity(typeof(ScratchCardActivity), keyValuePairs);
                         break;
                     case RequiredAction.CynoTo:
                         DownloadDataNative(DataDownloadManager.DownloadToken, 0, 0, true);
                         break;
                     default:
                         break;
                 }
             }
             else
             {
                 result.Failure(action.Error);
             }
            return result;
        }

        /// <summary>
        /// A missing profile counts as needing login; only a profile with data returns false.
        /// </summary>
        private bool IsLoginRequired()
        {
            bool result = true;
            var appProfile = AppProfileViewModel.GetProfile();
            if (appProfile != null)
            {
                if (appProfile.IsDataExist)
                {
                    result = false;
                }
            }

            return result;
        }

        public override void OnBackPressed()
        {
            //To exit app from this page back button click
            ExitApplication();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Acts only on a successful return from phone verification. The extra holds an
        /// ActionToPerform as JSON; a successful one is passed on with the flag true, which reaches
        /// registration as isVerificationPending. Deserialization errors are turned into a readable
        /// message by HttpValidator.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == (int)ActivityResult.VerifyPhone && resultCode == Result.Ok)
            {
                bool isVerificationChecked = false;
                string resultValue = data.GetStringExtra("VerifyActionResult");
                try
                {
                    ActionToPerform loginVerifyActionResult = JsonConvert.DeserializeObject<ActionToPerform>(resultValue);
                    if (loginVerifyActionResult.IsSuccessful)
                    {
                        isVerificationChecked = true;
                    }
                    SelectRequiredAction(loginVerifyActionResult, isVerificationChecked);
                }
                catch (Exception exception)
                {
                    string error = exception.Message;
                    HttpValidator httpValidator = new HttpValidator();
                    string messageError = httpValidator.GetError(error);
                    PopUp("Error", messageError, "Ok");
                }
            }
        }

        /// <summary>
        /// Does nothing when the given result failed. DownloadData starts the download; LogIn and
        /// any unlisted value relaunch this screen with IsForcedLogin "False", so OnCreate then
        /// goes by the profile alone; CreateAccount passes the number, device info and pending flag
        /// to registration under string-resource keys that RegisterActivity reads back.
        /// </summary>
        private async void SelectRequiredAction(ActionToPerform loginVerifyActionResult, bool isVerificationPending = false)
        {
            if (loginVerifyActionResult.IsSuccessful)
            {
                Dictionary<string, string> values = new Dictionary<string, string>(); // To pass key-value pair during switching to another activity
                switch (action.ActionDetail)
                {
                    case RequiredAction.DownloadData:
                        FuncResult dataDownloadResult = await DownloadData();
                        if (!dataDownloadResult.IsSuccessful)
                        {
                            PopUp("Error", dataDownloadResult.Reason, "Ok");
                        }
                        break;
                    case RequiredAction.LogIn:
                        values.Add("IsForcedLogin", false.ToString());
                        values.Add("PhoneNumber", PhoneNumber);
                        IsLoginClicked = false;
                        LaunchActivity(typeof(LogInActivity), values);
                        break;
                    case RequiredAction.CreateAccount:
                        values.Add(GetString(Resource.String.phone_value), PhoneNumber);
                        values.Add(GetString(Resource.String.device_info_value), deviceInfo);
                        // True only when reached from OnActivityResult after a successful
                        // verification; RegisterActivity then calls SetInstallationVerifiedTrue
                        // once registration succeeds.
                        values.Add(GetString(Resource.String.isVarificationPending_value), isVerificationPending.ToString());
                        LaunchActivity(typeof(RegisterActivity), values);
                        break;
                    case RequiredAction.EnterScratchCard:
                        values.Add("PhoneNumber", PhoneNumber);
                        LaunchActivity(typeof(ScratchCardActivity), values);
                        break;
                    default:
                        values.Add("IsForcedLogin", false.ToString());
                        values.Add("PhoneNumber", PhoneNumber);
                        IsLoginClicked = false;
                        LaunchActivity(typeof(LogInActivity), values);
                        break;
                }

            }
        }
    }
    
    /// <summary>
    /// Dialog click listener that shows a long toast with fixed text; deriving from
    /// Java.Lang.Object lets Android call it through the Java interface.
    /// </summary>
    public class CustomDialogClickLitener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        Context context;

        public CustomDialogClickLitener(Context context)
        {
            this.context = context;
        }

        public void OnClick(IDialogInterface dialog, int i)
        {
            Toast.MakeText(context, "OnClickLIstened", ToastLength.Long).Show();
        }
    }
}
