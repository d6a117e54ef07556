/*
 * Base activity for the app's screens, supplying shared dialogs, navigation and reset helpers,
 * preference-backed flags and a two-stage file download. DownloadDataNative stores the token and
 * dataset ids, optionally shows a progress dialog, and enqueues an ads zip with DownloadManager
 * while a DownloadReceiver listens for completion broadcasts. HandleDownload takes each completion
 * intent. When the ads zip finishes, UpdateAds extracts it over a backed-up ads folder, and the
 * dataset file is then enqueued while a 100 ms timer polls its progress. The receiver or the timer
 * raises DownloadCompleted, and OnDownloadCompleted runs only once per dataset download because of
 * IsDownloadCompletedAlreadyInvoked. It hands the file to DataDownloadManager, then relaunches
 * MainActivity or shows an error. IsDataProcessingInProgress and the live download ids make exit
 * and navigation wait until this work ends.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DrugInteractionApp.DAL;
using DrugInteractionApp.Droid.ExtensionMethod;
using DrugInteractionApp.Resource;
using SQLite.Net.Platform.XamarinAndroid;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Activity base that keeps one download at a time in instance state: the enqueue ids, the
    /// DownloadManager, the registered receiver, the timer and the progress dialog all belong to
    /// the activity that started the download, and reset or exit paths unregister the receiver it
    /// owns before leaving.
    /// </summary>
    public class BaseActivity : FragmentActivity
    {
        #region Download Variables
        /// <summary>
        /// Signature shared by the completion event; the timer path and the receiver path both pass
        /// the stored DownloadId, the final status and the dataset ids, and the reason text stays
        /// empty in every shown call.
        /// </summary>
        delegate void DownloadHandler(long downloadId, DownloadStatus status, int datasetId = 0, int selectedDataSubsetId = 0, string reason = "");
        /// <summary>
        /// Enqueue id of the dataset file; HandleDownload and UpdateDownloadProgress compare
        /// against it, and its default of 0 only matches after DownloadDataFile has enqueued.
        /// </summary>
        private long DownloadId { get; set; }
        /// <summary>
        /// Enqueue id of the ads zip, which always goes first; a completion broadcast carrying this
        /// id starts the dataset stage.
        /// </summary>
        private long AdsDownloadId { get; set; }
        /// <summary>
        /// Obtained again in each download method and disposed and nulled by CleanDownloadObjects;
        /// once it is null, IsDownloadInProgress reads null statuses, which count as not in
        /// progress.
        /// </summary>
        private DownloadManager DownloadMgr { get; set; }
        /// <summary>
        /// Registered for ActionDownloadComplete; every path that unregisters it also sets it to
        /// null, so later exit code can test for null before unregistering again.
        /// </summary>
        private DownloadReceiver DataDownloadReceiver { get; set; }
        /// <summary>
        /// Kept from DownloadDataNative until the ads stage ends, because HandleDownload needs it
        /// to build the dataset URL.
        /// </summary>
        private string downloadToken;
        /// <summary>
        /// Largest total_size seen for the current dataset download; StartUpdatingProgress resets
        /// it to 0 so each download starts fresh.
        /// </summary>
        private int TotalBytes { get; set; }
        private int DownloadedBytes { get; set; }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so UpdateDownloadProgress
        /// sends all dialog work through RunOnUiThread.
        /// </summary>
        private Timer Timer { get; set; }
        /// <summary>
        /// Set when completion handling starts, so a timer tick that is already queued or running
        /// stops before it touches the dialog or raises the event again.
        /// </summary>
        private bool IsTimerTerminated { get; set; }
        /// <summary>
        /// Guard that lets OnDownloadCompleted run once even though both the receiver and the timer
        /// can detect the end of the same download; DownloadDataFile resets it to false for each
        /// new dataset download.
        /// </summary>
        private bool IsDownloadCompletedAlreadyInvoked { get; set; }
        /// <summary>
        /// True only while OnDownloadCompleted is processing the file; IsDownloadInProgress and
        /// IsDisableNavigation read it to block exit and navigation.
        /// </summary>
        protected bool IsDataProcessingInProgress { get; set; }
        private ProgressDialog DownloadProgressDialog { get; set; }
        /// <summary>
        /// File name used both as the DownloadManager destination and in DownloadedFilePath, so the
        /// two must stay equal or UpdateToDatabase reports "File Not Found.".
        /// </summary>
        private const string DOWNLOAD_FILE_NAME = "Dataset_4.json.gz";
        private const string ADS_FILE_NAME = "Ads_4.zip";
        /// <summary>
        /// Same folder choice as DownloadDataFile: on Android 10 (Q) and later the app-specific
        /// external Downloads folder, on earlier versions the public Downloads folder, each joined
        /// with DOWNLOAD_FILE_NAME.
        /// </summary>
        private string DownloadedFilePath
        {
            get
            {
                var filePath = "";
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    filePath = Path.Combine(global::Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath, DOWNLOAD_FILE_NAME);
                else
                    filePath = Path.Combine(global::Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, DOWNLOAD_FILE_NAME);
                return filePath;
            }
        }
        /// <summary>
        /// Builds the public Downloads path whatever the SDK level, unlike DownloadedFilePath.
        /// </summary>
        private string JavaDownloadedFilePath => new Java.IO.File(global::Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath,
                                                                    DOWNLOAD_FILE_NAME).Path;

        /// <summary>
        /// Dataset ids carried from DownloadDataNative through the ads stage to the completion
        /// event and then to ProcessDownloadedData; both default to 0.
        /// </summary>
        private int DownloadDatasetId { get; set; }
        private int DownloadSelectedDataSubsetId { get; set; }
        /// <summary>
        /// DownloadDataFile subscribes OnDownloadCompleted; HandleDownload raises it only when it
        /// has subscribers.
        /// </summary>
        private event DownloadHandler DownloadCompleted;
        #endregion

        /// <summary>
        /// Version number kept in the default shared preferences under a key taken from string
        /// resources; reads return 0 when nothing was stored.
        /// </summary>
        protected int CurrentAppVersion
        {
            get
            {
                var version = 0;
                using (var preferences = PreferenceManager.GetDefaultSharedPreferences(this))
                {
                    version = preferences.GetInt(GetString(Resource.String.current_app_version), 0);
                }

                return version;
            }
            set
            {
                // Commit writes synchronously, so a read right after the set sees the new value; a
                // null editor silently skips the write.
                using (var preferences = PreferenceManager.GetDefaultSharedPreferences(this))
                {
                    using (var editor = preferences.Edit())
                    {
                        if (editor == null)
                            return;
                        editor.PutInt(GetString(Resource.String.current_app_version), value);
                        editor.Commit();
                    }
                }
            }
        }


        /// <summary>
        /// Sets the shared ConsoleLogger sink once per process, because the download code logs
        /// through ConsoleLogger.Output and would have no target otherwise.
        /// </summary>
        public BaseActivity()
        {
            if (ConsoleLogger.Output == null)
            {
                ConsoleLogger.Output = new AndroidLog();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Deletes inbox SMS sent from the numbers stored in a private preference set, then removes
        /// the set so the same messages are not searched again; any exception is only logged.
        /// </summary>
        private void DeleteSMSIfRequired()
        {
            try
            {
                var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);

                using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
                {
                    // used string set, becoz some device auto-save verification message by split in second SMS
                    var numberSet = preferences.GetStringSet(VerifyPhoneNumManager_Droid.phoneNumberTitle, null);
                    // The set is null when the key is absent, and then nothing is deleted or
                    // removed.
                    if (numberSet != null)
                    {
                        DeleteSms(this, numberSet.ToList());

                        // The key is removed only after DeleteSms has run over every number,
                        // because DeleteSms catches failures per number and never throws for one.
                        using (var editor = preferences.Edit())
                        {
                            editor.Remove(VerifyPhoneNumManager_Droid.phoneNumberTitle);
                            editor.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Android.Util.Log.Error("CynoTo", string.Format("Error while deleting sms :{0}", ex.Message));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Overridden with an empty body and no base call, so the system Back action does nothing
        /// on these screens unless a subclass overrides it.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// While a download or data processing is running, IsDownloadInProgress shows its warning
        /// toast and exit is refused without a dialog. Otherwise a confirmation dialog is shown,
        /// and OK leaves through the home screen.
        /// </summary>
        protected void ExitApplication()
        {
            if (IsDownloadInProgress())
                return;
            var alertBuilder = new AlertDialog.Builder(this);
            AlertDialog exitConfirmAlert = alertBuilder.Create();
            exitConfirmAlert.SetTitle("Application Exit");
            exitConfirmAlert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            exitConfirmAlert.SetMessage("Are you sure you want to exit");

            // SetButton2 fills the second (negative) slot with OK, and SetButton fills the first
            // slot with Cancel.
            exitConfirmAlert.SetButton2("OK", (s, ev) =>
             {
                 try
                 {
                     // The receiver is unregistered before leaving so the finishing activity keeps
                     // no registration; nulling it lets other paths skip a second unregister.
                     if (DataDownloadReceiver != null)
                     {
                         UnregisterReceiver(DataDownloadReceiver);
                         DataDownloadReceiver.Dispose();
                         DataDownloadReceiver = null;
                     }

                     exitConfirmAlert.Dismiss();

                     LaunchAndroidHomeScreen();
                 }
                 catch (System.Exception ex)
                 {

                 }
             });

            exitConfirmAlert.SetButton("Cancel", (s, ev) =>
            {
                exitConfirmAlert.Dismiss();
            });

            exitConfirmAlert.Show();
        }

        /// <summary>
        /// Same teardown as ExitApplication's OK button, but with no confirmation and no check for
        /// a running download.
        /// </summary>
        protected void ExitAppWithoutDialog()
        {
            if (DataDownloadReceiver != null)
            {
                UnregisterReceiver(DataDownloadReceiver);
                DataDownloadReceiver.Dispose();
                DataDownloadReceiver = null;
            }

            LaunchAndroidHomeScreen();
        }

        /// <summary>
        /// Clears the shared interaction selection, brings up the launcher home screen in a new
        /// task and finishes this activity, so the app moves to the background rather than the
        /// process ending.
        /// </summary>
        protected void LaunchAndroidHomeScreen()
        {
            DrugViewModel.ClearInteractionSlection();
            Intent startMain = new Intent(Intent.ActionMain);
            startMain.AddCategory(Intent.CategoryHome);
            startMain.SetFlags(ActivityFlags.NewTask);
            StartActivity(startMain);

            Finish();
        }

        /// <summary>
        /// Starts a fresh launch of this package in a new, cleared task left out of recents, then
        /// calls ExitApplication. Its confirmation dialog appears even when the launch succeeded,
        /// and does not appear while a download is active.
        /// </summary>
        protected void RestartApplication()
        {
            try
            {
                Intent intent = PackageManager.GetLaunchIntentForPackage(global::Android.App.Application.Context.PackageName);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.MultipleTask | ActivityFlags.ExcludeFromRecents);
                StartActivity(intent);

            }
            catch (System.Exception ex)
            {
                // A failed launch shows its message, and ExitApplication still runs below.
                PopUp("Restart", ex.Message, "Ok");
            }
            ExitApplication();
        }


        /// <summary>
        /// Shows a non-cancelable dialog with one button. When activityToLaunch is given, the
        /// button first goes through LaunchActivity, which finishes this activity, and then
        /// dismisses and disposes the dialog. The shown dialog is returned so callers can hold or
        /// dismiss it.
        /// </summary>
        internal AlertDialog PopUp(string title = "", string message = "", string buttonText = "Ok", Type activityToLaunch = null, Dictionary<string, string> extras = null)
        {
            var alertBuilder = new AlertDialog.Builder(this);
            AlertDialog alert = alertBuilder.Create();
            alert.SetTitle(title);
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetMessage(message);
            alert.SetCancelable(false);

            alert.SetButton(buttonText, (s, ev) =>
            {
                if (activityToLaunch != null)
                {
                    LaunchActivity(activityToLaunch, extras);
                }
                alert.Dismiss();
                alert.Dispose();
            });

            alert.Show();
            return alert;
        }

        /// <summary>
        /// Non-cancelable SIM dialog. OK shows a progress dialog, resets the profile and data
        /// subsets on a worker thread, clears the stored SIM serial, and then asks to exit through
        /// ExitApplication.
        /// </summary>
        internal AlertDialog SIMErrorPopUp(bool isResetRequired = false, bool isMultiThreadPossible = true)
        {
            var buttonText = "Ok";
            var alertBuilder = new AlertDialog.Builder(this);
            AlertDialog alert = alertBuilder.Create();
            alert.SetTitle("No SIM is inserted");
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetMessage("Please insert SIM card to use CynoTo Application.\n\nApplication will exit.");
            alert.SetCancelable(false);

            alert.SetButton(buttonText, async (s, ev) =>
            {
                ProgressDialog resetProgress = ProgressDialog.Show(this, "Please wait", "Application Reset in progress", true, false);
                resetProgress.SetProgressStyle(ProgressDialogStyle.Horizontal);

                // Awaiting the worker keeps the dismissal and exit prompt after the reset; the
                // progress dialog is closed from inside the task through RunOnUiThread because the
                // task runs off the UI thread.
                await Task.Run(() =>
                {
                    AppProfileViewModel.ResetApplication(false);
                    DataSubsetViewModel_Droid.Reset();
                    LastSIMSerialNumber = "";

                    RunOnUiThread(() =>
                     {
                         resetProgress.Hide();
                         resetProgress.Dismiss();
                     });

                });
                alert.Dismiss();
                ExitApplication();
            });
            alert.Show();
            return alert;
        }

        /// <summary>
        /// Builds a dialog whose custom title view carries the free-data message, with a bold
        /// "Subscribe to Data" button that opens ScratchCardActivity with a "Cancel" extra and an
        /// OK button that only dismisses.
        /// </summary>
        internal AlertDialog FreeDataPopUp()
        {
            var message = AppProfileViewModel.GetFreeDataMessage();
            var alertBuilder = new AlertDialog.Builder(this);
            var alert = alertBuilder.Create();
            var titleTV = new TextView(this);
            // With a 40 px default size the text becomes 50 px. Because TextSize is read again
            // after this call, the top and bottom padding below are 50 px too.
            titleTV.SetTextSize(Android.Util.ComplexUnitType.Px, titleTV.TextSize * 1.25f);
            titleTV.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
            titleTV.SetTextColor(Android.Graphics.Color.Black);
            titleTV.SetPadding(20, (int)titleTV.TextSize, 10, (int)titleTV.TextSize);
            alert.SetCustomTitle(titleTV);
            titleTV.Text = message;
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetCancelable(false);

            // The span covers the whole label, from 0 to Length(), so the entire button caption is
            // bold.
            var spannable = new Android.Text.SpannableString("Subscribe to Data");
            spannable.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, spannable.Length(), Android.Text.SpanTypes.ExclusiveExclusive);

            alert.SetButton(spannable, (s, ev) =>
            {
                var intent = new Intent(this, typeof(ScratchCardActivity));
                intent.PutExtra("Cancel", "Cancel");
                StartActivity(intent);
                alert.Dismiss();
            });

            alert.SetButton2("OK", (s, ev) =>
            {
                alert.Dismiss();
            });

            alert.Show();
            return alert;
        }

        /// <summary>
        /// Returns null and shows nothing when the trimmed start-up message is empty. Otherwise it
        /// shows an Info dialog with the message and a stop-showing checkbox, and OK with the box
        /// ticked removes the message so later starts skip it.
        /// </summary>
        protected AlertDialog ShowStartUpMessage()
        {
            var message = AppProfileViewModel.GetOnStartMessage().Trim();
            if (message != "")
            {
                var view = View.Inflate(global::Android.App.Application.Context, Resource.Layout.stop_message_alert, null);
                var stopMessageCheckBox = view.FindViewById<CheckBox>(Resource.Id.checkBoxStopMessage);
                stopMessageCheckBox.SetOnCheckedChangeListener(new StopShowingCheckBoxListener());
                stopMessageCheckBox.SetTextColor(Android.Graphics.Color.Black);

                var MessageTxtView = view.FindViewById<TextView>(Resource.Id.TextViewStopMessage);
                MessageTxtView.SetTextColor(Android.Graphics.Color.Black);
                MessageTxtView.SetText(message, TextView.BufferType.Normal);
                // The message takes the checkbox's pixel text size so both lines of the dialog
                // match.
                MessageTxtView.SetTextSize(Android.Util.ComplexUnitType.Px, stopMessageCheckBox.TextSize);
                var builder = new AlertDialog.Builder(this);
                AlertDialog popUp = builder.Create();
                popUp.SetTitle("Info");
                popUp.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                popUp.SetView(view);
                popUp.SetCanceledOnTouchOutside(false);
                popUp.SetOnCancelListener(new DialogCancelListener());
                popUp.SetButton("OK", (s, ev) =>
                {
                    // The sender is the dialog itself, so the checkbox is looked up through it; a
                    // missing view leaves the stored message in place.
                    var dialog = s as AlertDialog;
                    if (dialog != null)
                    {
                        var dialogCheckbox = dialog.FindViewById<CheckBox>(Resource.Id.checkBoxStopMessage);
                        if (dialogCheckbox != null && dialogCheckbox.Checked)
                            AppProfileViewModel.RemoveMessageOnStart();
                    }
                });
                popUp.Show();
                return popUp;
            }
            return null;
        }

        /// <summary>
        /// Hides the keyboard, copies every extra as a string extra, starts the target and finishes
        /// this activity so it is not left on the back stack.
        /// </summary>
        protected void LaunchActivity(Type activityToLaunch, Dictionary<string, string> extras = null)
        {
            HideKeyBoard();
            Intent intent = new Intent(this, activityToLaunch);
            if (extras != null)
            {
                foreach (var e in extras)
                {
                    intent.PutExtra(e.Key, e.Value);
                }
            }
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Wipes the profile, data subsets, folders next to the database, the stop-messages flag,
        /// the stored SIM serial and all Xamarin.Essentials preferences. It then marks
        /// MainActivity's layouts for re-selection and moves to the login screen, finishing this
        /// activity.
        /// </summary>
        protected void ResetApplication(bool isMultiThreadedPossible = true)
        {
            try
            {
                AppProfileViewModel.ResetApplication(isMultiThreadedPossible);
                DataSubsetViewModel_Droid.Reset();
                DeleteDirectories();
                // Writing false means start-up messages will show again after the reset.
                SetStopMessagesFlag(false);
                LastSIMSerialNumber = "";
                Intent intent = new Intent(this, typeof(LogInActivity));
                MainActivity.IsSelectedLayout = true;
                MainActivity.IsSelectedLayoutBookMark = true;
                MainActivity.IsSelectedLayoutInteraction = true;
                Xamarin.Essentials.Preferences.Clear();
                StartActivity(intent);
                Finish();
            }
            catch (System.Exception ex)
            {
                // Callers run the reset on a worker thread; the popup is built on the UI thread.
                RunOnUiThread(() => PopUp("Error", ex.Message, "Ok"));
            }
        }

        /// <summary>
        /// Deletes every subdirectory of the database file's folder, recursively. Files placed
        /// directly in that folder, including the database file itself, are left alone, and any I/O
        /// error is swallowed.
        /// </summary>
        private void DeleteDirectories()
        {
            try
            {
                var path = System.IO.Path.GetDirectoryName(Database.FilePath);
                if (Directory.Exists(path))
                {
                    var directories = Directory.GetDirectories(path);
                    // A missing folder or one with no subdirectories leaves everything unchanged.
                    if (directories != null)
                    {
                        for (int i = 0; i < directories.Length; i++)
                        {
                            if (Directory.Exists(directories[i]))
                                Directory.Delete(directories[i], true);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Asks before resetting, with wording that depends on whether downloaded data exists. Yes
        /// runs ResetApplication on a worker thread behind a progress dialog, and No only
        /// dismisses.
        /// </summary>
        protected void ResetApplicationWithConfirmation(bool isMultiThreadedPossible = true)
        {
            HideKeyBoard();
            var alertBuilder = new AlertDialog.Builder(this);
            AlertDialog alert = alertBuilder.Create();
            // GetProfile is called twice, for the title and the message, so both read the same
            // IsDataExist state only if nothing changes it in between.
            alert.SetTitle(AppProfileViewModel.GetProfile().IsDataExist ? "Are you sure?" : "Please Confirm");

            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            var message = AppProfileViewModel.GetProfile().IsDataExist ? "It will delete all the downloaded data."
                                                                        : "Do you really want to Change Phone Number?";
            alert.SetMessage(message);
            alert.SetButton("No", (s, ev) =>
            {
                alert.Dismiss();
            });

            alert.SetButton2("Yes", async (s, ev) =>
            {
                ProgressDialog resetProgress = ProgressDialog.Show(this, "Please wait", "Application reset in process", true, false);
                resetProgress.SetProgressStyle(ProgressDialogStyle.Horizontal);
                // ResetApplication starts an activity from this worker thread; its error popup is
                // shown on the UI thread.
                await Task.Run(() =>
                 {
                     ResetApplication(isMultiThreadedPossible);
                     alert.Dismiss();

                     RunOnUiThread(() =>
                     {
                         resetProgress.Hide();
                         resetProgress.Dismiss();
                     });

                 });
            });
            alert.Show();
        }

        /// <summary>
        /// Resets every data subset and restarts MainActivity with ClearTop. If an instance is
        /// already in the task, the activities above it are closed. This activity finishes as well.
        /// </summary>
        protected void RelaunchActivity()
        {
            DataSubsetViewModel_Droid.ResetAll();
            Intent intent = new Intent(this, typeof(MainActivity));
            MainActivity.IsSelectedLayout = true;
            MainActivity.IsSelectedLayoutBookMark = true;
            MainActivity.IsSelectedLayoutInteraction = true;
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Deletes inbox messages whose address equals each number, one provider call per number. A
        /// failure for one number is logged and the loop goes on, so an empty list does nothing and
        /// a bad number does not stop the rest.
        /// </summary>
        protected void DeleteSms(Activity context, List<string> phoneNumbers)
        {
            using (var uriSMSURI = Android.Provider.Telephony.Sms.Inbox.ContentUri)
            {
                using (var contentResolver = context.ContentResolver)
                {
                    for (int i = 0; i < phoneNumbers.Count; i++)
                    {
                        try
                        {
                            contentResolver.Delete(uriSMSURI, "address = ?", new[] { phoneNumbers[i] });
                        }
                        catch (Exception ex)
                        {
                            Log.Error("PharmGuide", string.Format("Error Occured while deleting SMS{0}{1}", System.Environment.NewLine, ex.Message));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the SIM's country ISO code in upper case, so "in" becomes "IN".
        /// </summary>
        public string GetCountryCode()
        {
            TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
            string simCountryIso = telephonyManager.SimCountryIso.ToUpper();

            return simCountryIso;
        }

        /// <summary>
        /// Entry point of the download: it records the token and ids, optionally shows the progress
        /// dialog, and always starts with the ads zip. The dataset file is enqueued only after the
        /// ads stage succeeds.
        /// </summary>
        protected void DownloadDataNative(string downloadToken, int datasetId = 0, int selectedDataSubsetId = 0, bool isShowProgressDialog = true)
        {
            this.downloadToken = downloadToken;
            DownloadDatasetId = datasetId;
            DownloadSelectedDataSubsetId = selectedDataSubsetId;
            if (isShowProgressDialog)
                ShowDownloadProgress();

            DownloadAdsFile();
        }

        /// <summary>
        /// Enqueues the ads zip for the stored phone number and registers the completion receiver;
        /// HandleDownload picks the flow up when the broadcast arrives.
        /// </summary>
        private void DownloadAdsFile()
        {
            var downloadUri = Android.Net.Uri.Empty;
            var phoneNumber = AppProfileViewModel.PhoneNumber;
            // A leading '+' is removed only from a number longer than one character, so "+4420"
            // becomes "4420", while a lone "+" or an empty number is used as it is in the URL.
            if (!string.IsNullOrWhiteSpace(phoneNumber) && phoneNumber.Length > 1)
            {
                phoneNumber = phoneNumber.TrimStart('+');
            }

            downloadUri = Android.Net.Uri.Parse($"{WebAPIManager.BaseWebAPIManager.serverRootURL}ads/adsDownload/{phoneNumber}");

            string filePath = "";
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                filePath = Path.Combine(global::Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath, ADS_FILE_NAME);
            else
                filePath = Path.Combine(global::Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, ADS_FILE_NAME);

            // The old zip is removed first so the new download can take the same name in the same
            // folder that DownloadedFilePath logic uses for its SDK level.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            DownloadManager.Request request = new DownloadManager.Request(downloadUri);
            // The destination depends on the SDK level in the same way as DownloadedFilePath: the
            // app-specific folder from Q onward, the public Downloads folder before.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile)
                    .SetAllowedOverRoaming(true)
                    .SetTitle(GetString(Resource.String.app_update_title))
                    .SetDescription(GetString(Resource.String.app_update_preparing))
                    .SetDestinationInExternalFilesDir(this, Android.OS.Environment.DirectoryDownloads, ADS_FILE_NAME);
            else
                request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile)
                    .SetAllowedOverRoaming(true)
                    .SetTitle(GetString(Resource.String.app_update_title))
                    .SetDescription(GetString(Resource.String.app_update_preparing))
                    .SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, ADS_FILE_NAME);

            DownloadMgr = (DownloadManager)GetSystemService(DownloadService);

            // Enqueue returns the id that the completion broadcast later carries; HandleDownload
            // matches it against AdsDownloadId.
            AdsDownloadId = DownloadMgr.Enqueue(request);

            DataDownloadReceiver = new DownloadReceiver();
            ConsoleLogger.Output.Info("Herer downloader", "CynoTo");
            //Register receiver
            IntentFilter filter = new IntentFilter(DownloadManager.ActionDownloadComplete);
            RegisterReceiver(DataDownloadReceiver, filter);
        }

        /// <summary>
        /// Second stage: removes any earlier dataset file, enqueues the dataset download for the
        /// token, arms the completion guard and receiver, and starts the progress timer.
        /// </summary>
        private void DownloadDataFile(string downloadToken, int datasetId, int selectedDataSubsetId)
        {
            ConsoleLogger.Output.Info("Starting Data file download against token.", "CynoTo");
            var downloadUri = Android.Net.Uri.Parse($"{WebAPIManager.BaseWebAPIManager.serverRootURL}download/downloadontoken/{downloadToken}");
            Android.Net.Uri destinationUri = Android.Net.Uri.Parse($"{DownloadedFilePath}");

            DeleteDownloadFile();

            DownloadDatasetId = datasetId;
            DownloadSelectedDataSubsetId = selectedDataSubsetId;

            // DownloadMgr was disposed by nobody between the stages, but it is fetched again here
            // so the dataset stage never relies on the ads-stage instance.
            DownloadMgr = (DownloadManager)GetSystemService(DownloadService);
            DownloadManager.Request request = new DownloadManager.Request(downloadUri);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile)
                    .SetAllowedOverRoaming(true)
                    .SetTitle(GetString(Resource.String.app_update_title))
                    .SetDescription(GetString(Resource.String.app_update_downloading))
                    .SetDestinationInExternalFilesDir(this, Android.OS.Environment.DirectoryDownloads, DOWNLOAD_FILE_NAME);
            else
                request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile)
                    .SetAllowedOverRoaming(true)
                    .SetTitle(GetString(Resource.String.app_update_title))
                    .SetDescription(GetString(Resource.String.app_update_downloading))
                    .SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, DOWNLOAD_FILE_NAME);

            DownloadId = DownloadMgr.Enqueue(request);

            // Each call adds the handler, and HandleDownload only raises the event when at least
            // one handler is attached.
            DownloadCompleted += OnDownloadCompleted;
            // Cleared after the enqueue and before the receiver and timer start, so either of them
            // may run completion handling exactly once for this download.
            IsDownloadCompletedAlreadyInvoked = false;

            // The receiver may have been unregistered and nulled by HandleDownload or an exit, so
            // it is recreated only when it is missing and reused otherwise.
            if (DataDownloadReceiver == null)
                DataDownloadReceiver = new DownloadReceiver();
            //Register receiver
            IntentFilter filter = new IntentFilter(DownloadManager.ActionDownloadComplete);
            RegisterReceiver(DataDownloadReceiver, filter);

            // Polling begins only for the dataset download; the ads stage shows no percentage.
            StartUpdatingProgress();
        }

        private void DeleteDownloadFile()
        {
            if (System.IO.File.Exists(DownloadedFilePath))
                System.IO.File.Delete(DownloadedFilePath);
        }


        /// <summary>
        /// Falls back on the profile's number when the argument is null, empty or whitespace, and
        /// builds a two-line "Verifying &lt;number&gt;" / "Please Wait.." text.
        /// </summary>
        protected string GetVerificationText(string phoneNumber = null)
        {
            phoneNumber = string.IsNullOrWhiteSpace(phoneNumber) ? AppProfileViewModel.PhoneNumber : phoneNumber;
            return string.Format("Verifying {0}{1}Please Wait..", phoneNumber, System.Environment.NewLine);
        }

        /// <summary>
        /// Opens the code verification screen for a result with the VerifyPhone request code. The
        /// PhoneNumber extra is added only when no extras are passed, and the fallback to the
        /// profile number applies only to null, not to an empty string.
        /// </summary>
        protected void VerifyPhoneNumberVC(string phoneNumber = null, Type activityToLaunch = null, Dictionary<string, string> extras = null)
        {
            phoneNumber = phoneNumber == null ? AppProfileViewModel.PhoneNumber : phoneNumber;
            Intent intent = new Intent(this, typeof(Activities.CodeVerificationActivity));
            if (extras != null)
            {
                foreach (var e in extras)
                {
                    intent.PutExtra(e.Key, e.Value);
                }
            }
            else
                intent.PutExtra("PhoneNumber", phoneNumber);
            Log.Info("Phone Number:", $"Phone Number : {phoneNumber}");

            StartActivityForResult(intent, (int)ActivityResult.VerifyPhone);

        }

        /// <summary>
        /// Completion handler for the dataset download. It stops polling, frees the download
        /// objects and, on success, loads the file into the database and relaunches MainActivity.
        /// On failure it restores the previous ads folder and reports the error. The downloaded
        /// file is deleted afterwards in either case.
        /// </summary>
        private async void OnDownloadCompleted(long downloadId, DownloadStatus status, int datasetId = 0, int selectedDataSubsetId = 0, string reason = "")
        {
            if (!IsDownloadCompletedAlreadyInvoked)
            {

                try
                {
                    // Set before any UI work so exit and navigation checks are blocked for the
                    // whole processing time; the finally block clears it even when an exception
                    // escapes.
                    IsDataProcessingInProgress = true;

                    // Both possible search fields are disabled so no search runs while the data is
                    // being replaced.
                    DisableSearchBar(Resource.Id.search);
                    DisableSearchBar(Resource.Id.autoCompleteTextViewSearch);
                    ConsoleLogger.Output.Info("Download process has ended. With status : " + status.ToString(), "CynoTo");

                    // The guard and timer flag are set before cleanup, so a timer tick or a late
                    // broadcast that arrives during the awaits below returns without doing
                    // anything.
                    IsDownloadCompletedAlreadyInvoked = true;
                    IsTimerTerminated = true;
                    CleanDownloadObjects();
                    if (status == DownloadStatus.Successful)
                    {
                        RunOnUiThread(() =>
                        {
                            if (DownloadProgressDialog != null && DownloadProgressDialog.Handle != IntPtr.Zero)
                            {
                                DownloadProgressDialog.SetMessage(string.Format("Download Completed.{0}Adding data to application.", System.Environment.NewLine));

                                try
                                {
                                    DownloadProgressDialog.Indeterminate = true;
                                }
                                catch (Exception ex)
                                {
                                    Android.Util.Log.Info("CynoTo", "Download Dialog Update failed.");
                                }
                            }

                        });
                        // Processing happens while the dialog shows an indeterminate "Adding data"
                        // state; the await returns to this activity's context before the dialog is
                        // hidden.
                        var response = await UpdateToDatabase(datasetId, selectedDataSubsetId);
                        if (response.IsSuccessful)
                        {
                            HideDownloadProgress();
                            MainActivity.IsSelectedLayout = true;
                            MainActivity.IsSelectedLayoutBookMark = true;
                            MainActivity.IsSelectedLayoutInteraction = true;
                            RelaunchActivity();
                        }
                        else
                        {
                            HideDownloadProgress();
                            // With no data on the device yet, the error popup leads back to the
                            // login screen; with existing data it only closes.
                            Type activity = AppProfileViewModel.GetProfile().IsDataExist ? null : typeof(LogInActivity);
                            PopUp("Download Failed", response.Error, "Ok", activity);
                        }
                    }
                    else
                    {
                        // The ads stage had replaced the ads folder, so a failed dataset download
                        // moves the backed-up folder back and ads and data stay consistent with
                        // each other.
                        RestoreAdsDirectory();
                        var error = "Download Failed.";
                        ShowDownloadError(error);
                    }

                    // Runs after both branches, so the compressed file is never left behind for
                    // the next download.
                    DeleteDownloadFile();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    IsDataProcessingInProgress = false;
                }
            }
        }

        /// <summary>
        /// Disables the view with the given id only if it exists in this layout and is an
        /// AutoCompleteTextView. Any other view type or a missing view is ignored, and an exception
        /// is logged and shown in a popup.
        /// </summary>
        private void DisableSearchBar(int resourceId)
        {
            AutoCompleteTextView searchTextBox = null;
            try
            {
                searchTextBox = this.FindViewById(resourceId) as AutoCompleteTextView;
                if (searchTextBox != null)
                {
                    searchTextBox.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("CynoTo", String.Format("Error while disabling Search bar:\n{0}", ex));
                PopUp("Error Disable Search", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Shows the message in the progress dialog, closes it, and opens a popup titled with the
        /// message and with the generic error text from HttpValidator. It leads to login when no
        /// data exists yet.
        /// </summary>
        private void ShowDownloadError(string message)
        {

            RunOnUiThread(() =>
            {
                if (DownloadProgressDialog != null && DownloadProgressDialog.Handle != IntPtr.Zero)
                {
                    DownloadProgressDialog.SetMessage(message);
                    DownloadProgressDialog.Indeterminate = true;
                }

            });
            HideDownloadProgress();
            HttpValidator httpValidator = new HttpValidator();
            Type activity = AppProfileViewModel.GetProfile().IsDataExist ? null : typeof(LogInActivity);
            PopUp(message, httpValidator.GetError("", false), "Ok", activity);
        }

        /// <summary>
        /// Checking Handle against IntPtr.Zero keeps the code from touching a Java peer that has
        /// already been disposed; once Dispose has run the handle is zero, so a second call does
        /// nothing.
        /// </summary>
        private void HideDownloadProgress()
        {
            if (DownloadProgressDialog != null && DownloadProgressDialog.Handle != IntPtr.Zero)
                DownloadProgressDialog.Dismiss();
            if (DownloadProgressDialog != null && DownloadProgressDialog.Handle != IntPtr.Zero)
                DownloadProgressDialog.Dispose();
        }

        /// <summary>
        /// Creates a horizontal, non-cancelable dialog that starts indeterminate with
        /// "Connecting...". Null number and percent formats hide the built-in counters, since the
        /// percentage is written into the message instead.
        /// </summary>
        private void ShowDownloadProgress()
        {
            DownloadProgressDialog = new ProgressDialog(this);
            DownloadProgressDialog.SetTitle(GetString(Resource.String.app_update_downloading));
            DownloadProgressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);// Spinner,Horizontal
            DownloadProgressDialog.SetMessage("Connecting...");
            DownloadProgressDialog.SetProgressNumberFormat(null);
            DownloadProgressDialog.SetProgressPercentFormat(null);
            DownloadProgressDialog.SetCanceledOnTouchOutside(false);
            DownloadProgressDialog.SetCancelable(false);
            DownloadProgressDialog.Indeterminate = true;
            DownloadProgressDialog.SetOnCancelListener(new DialogCancelListener());
            DownloadProgressDialog.Progress = 0;
            DownloadProgressDialog.Show();
        }

        /// <summary>
        /// Polls every 100 ms. TotalBytes is reset here so the grow-only rule in
        /// UpdateDownloadProgress starts from 0 for each download.
        /// </summary>
        private void StartUpdatingProgress()
        {
            Timer = new Timer(100);
            IsTimerTerminated = false;
            TotalBytes = 0;
            Timer.Elapsed += UpdateDownloadProgress;
            Timer.Start();
        }

        /// <summary>
        /// Resolves a host name through DNS and blocks until that finishes. A resolved address
        /// gives true, and any exception, such as no network, gives false.
        /// </summary>
        public bool isInternetAvailable()
        {
            try
            {
                Java.Net.InetAddress address = Java.Net.InetAddress.GetByName("google.com");
                if (address.Equals(""))
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                return false;
            }

        }
        //forNetworkStatus
        public bool isOnline()
        {
            var connectivityManager = GetSystemService(Context.ConnectivityService) as global::Android.Net.ConnectivityManager;
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            if (networkInfo != null && networkInfo.IsConnectedOrConnecting)
            {
                return true;
            }
            else { return false; }

        }

        /// <summary>
        /// Reacts to a completion broadcast. An ads id starts the dataset stage or reports an
        /// error. A dataset id raises DownloadCompleted once with the final status. A broadcast for
        /// a dataset already handled only unregisters the receiver.
        /// </summary>
        public void HandleDownload(Intent intent)
        {
            ConsoleLogger.Output.Info("Here downloader3", "CynoTo");
            // The extra defaults to -1 when absent; the dataset branch excludes -1 explicitly so a
            // broadcast without an id is never taken for the dataset.
            long downloadId = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            if (AdsDownloadId == downloadId)
            {
                // The receiver is unregistered (and the field cleared, so an exit does not
                // unregister it again) before DownloadDataFile registers a new one for the dataset.
                // Registering the same receiver twice without this would make it fire twice.
                UnregisterReceiver(DataDownloadReceiver);
                DataDownloadReceiver = null;
                // Only the terminal statuses Successful and Failed lead anywhere. For the ads zip,
                // the local file path reported by DownloadManager is what UpdateAds extracts.
                DownloadStatus? downloadStatus = DownloadMgr.GetDownloadStatus(downloadId, out string loaclFilePath);
                if (downloadStatus.HasValue && (downloadStatus.Value == DownloadStatus.Successful || downloadStatus.Value == DownloadStatus.Failed))
                {
                    // The dataset is enqueued only if the zip was downloaded and also extracted; a
                    // failed download or extraction ends the flow with an error, and no dataset
                    // download starts.
                    if (downloadStatus.Value == DownloadStatus.Successful && UpdateAds(loaclFilePath))
                    {
                        DownloadDataFile(downloadToken, DownloadDatasetId, DownloadSelectedDataSubsetId);
                    }
                    else
                    {
                        ShowDownloadError("Download Failed");
                    }
                }
            }
            else if (DownloadId == downloadId && downloadId != -1)
            {
                if (!IsDownloadCompletedAlreadyInvoked)
                {
                    DownloadStatus? downloadStatus = DownloadMgr.GetDownloadStatus(downloadId, out string loaclFilePath);
                    if ((downloadStatus.HasValue && (downloadStatus.Value == DownloadStatus.Successful || downloadStatus.Value == DownloadStatus.Failed)) && DownloadCompleted != null)
                    {
                        // The receiver is dropped before the event is raised, so no further
                        // broadcast can enter while OnDownloadCompleted is working.
                        UnregisterReceiver(DataDownloadReceiver);
                        DataDownloadReceiver = null;
                        DownloadCompleted(DownloadId, downloadStatus.Value, DownloadDatasetId, DownloadSelectedDataSubsetId);
                    }
                }
                else
                {
                    UnregisterReceiver(DataDownloadReceiver);
                    DataDownloadReceiver = null;
                }
            }
        }

        /// <summary>
        /// Replaces the ads folder with the zip's contents. The current folder is first moved to a
        /// backup, every entry is written flat into a fresh folder, and the backup is moved back if
        /// extraction fails. The zip is deleted afterwards, and the result is true when the new
        /// folder exists.
        /// </summary>
        private bool UpdateAds(string filePath)
        {
            bool isAdsExist = false;
            if (filePath != null && File.Exists(filePath))
            {
                var destinationFolder = BackUpAdsDirectory();

                destinationFolder = System.IO.Path.Combine(destinationFolder, GetString(Resource.String.ads_root_dir_name));
                try
                {
                    if (!System.IO.Directory.Exists(destinationFolder))
                    {
                        System.IO.Directory.CreateDirectory(destinationFolder);
                    }
                    var destinationRoot = System.IO.Path.GetFullPath(destinationFolder);
                    // The trailing separator makes the prefix check exact: with root "/x/ads/" an
                    // entry resolving to "/x/adsOther/f" is rejected, which a root without the
                    // separator would accept.
                    if (!destinationRoot.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        destinationRoot += System.IO.Path.DirectorySeparatorChar;
                    }
                    using (var filestream = System.IO.File.OpenRead(filePath))
                    {
                        using (var archive = new ZipArchive(filestream, ZipArchiveMode.Read))
                        {
                            foreach (var entry in archive.Entries)
                            {
                                // Only entry.Name is used, so "banners/a.png" lands as root/a.png,
                                // and a directory entry "banners/" has an empty name that resolves
                                // to the root itself and is skipped by the length test.
                                var entryPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(destinationRoot, entry.Name));
                                if (!entryPath.StartsWith(destinationRoot, StringComparison.Ordinal) || entryPath.Length == destinationRoot.Length)
                                {
                                    continue;
                                }
                                using (var inputStream = entry.Open())
                                {
                                    // The buffer holds the whole entry. An entry larger than int
                                    // range throws here, which the catch below turns into a
                                    // rollback, and a zero-length entry makes an empty file
                                    // because the first read returns 0.
                                    int Length = System.Convert.ToInt32(entry.Length);
                                    byte[] buffer = new byte[Length];
                                    using (Stream fileOutputStream = new System.IO.FileStream(entryPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                                    {
                                        int bytesRead = 0;
                                        do
                                        {
                                            bytesRead = inputStream.Read(buffer, 0, Length);
                                            if (bytesRead > 0)
                                            {
                                                fileOutputStream.Write(buffer, 0, bytesRead);
                                            }
                                        } while (bytesRead > 0);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A failed extraction drops the partial folder, so the backup is restored below.
                    if (System.IO.Directory.Exists(destinationFolder))
                    {
                        System.IO.Directory.Delete(destinationFolder, true);
                    }
                }

                // The folder is missing either when the catch deleted it or when creating it
                // failed, and both cases restore the backup and return false.
                if (!System.IO.Directory.Exists(destinationFolder))
                {
                    RestoreAdsDirectory();
                }
                else
                {
                    isAdsExist = true;
                }

                // Deleting the zip is attempted whatever the outcome; a failure to delete is
                // ignored and does not change the result.
                if (System.IO.File.Exists(filePath))
                {
                    try
                    {
                        System.IO.File.Delete(filePath);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
            }
            return isAdsExist;
        }

        /// <summary>
        /// Moves the current ads folder, which sits next to the profile file, to an "imagesCache"
        /// sibling, replacing any older backup. It returns the folder that contains both. With the
        /// profile in /d, the ads folder /d/&lt;ads&gt; becomes /d/imagesCache, and "/d" is
        /// returned.
        /// </summary>
        private string BackUpAdsDirectory()
        {
            var destinationFolder = AppProfileViewModel.FilePath;
            destinationFolder = System.IO.Path.GetDirectoryName(destinationFolder);
            destinationFolder = System.IO.Path.Combine(destinationFolder, GetString(Resource.String.ads_root_dir_name));
            if (System.IO.Directory.Exists(destinationFolder))
            {
                var backupDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(destinationFolder), "imagesCache");
                if (System.IO.Directory.Exists(backupDir))
                {
                    System.IO.Directory.Delete(backupDir, true);
                }
                System.IO.Directory.Move(destinationFolder, backupDir);

                // After a successful Move the source no longer exists, so this delete only runs if
                // the move left the folder behind.
                if (System.IO.Directory.Exists(destinationFolder))
                {
                    System.IO.Directory.Delete(destinationFolder, true);
                }
            }
            // Taking the parent of the ads path gives the same containing folder whether or not a
            // backup was made.
            destinationFolder = System.IO.Path.GetDirectoryName(destinationFolder);
            return destinationFolder;
        }

        /// <summary>
        /// Moves the "imagesCache" backup back into place as the ads folder, deleting whatever ads
        /// folder is there first. With no backup present, nothing changes and the current ads
        /// folder stays.
        /// </summary>
        private void RestoreAdsDirectory()
        {
            var destinationFolder = AppProfileViewModel.FilePath;
            destinationFolder = System.IO.Path.GetDirectoryName(destinationFolder);
            var backupDir = System.IO.Path.Combine(destinationFolder, "imagesCache");
            if (System.IO.Directory.Exists(backupDir))
            {
                destinationFolder = System.IO.Path.Combine(destinationFolder, GetString(Resource.String.ads_root_dir_name));
                if (System.IO.Directory.Exists(destinationFolder))
                {
                    System.IO.Directory.Delete(destinationFolder, true);
                }
                System.IO.Directory.Move(backupDir, destinationFolder);

                if (System.IO.Directory.Exists(backupDir))
                {
                    System.IO.Directory.Delete(backupDir, true);
                }
            }
        }

        /// <summary>
        /// Timer callback on a worker thread. It queries DownloadManager for the dataset row,
        /// updates the byte counters and computes a percentage. On the UI thread it then updates
        /// the dialog and, at a terminal state, raises DownloadCompleted.
        /// </summary>
        private void UpdateDownloadProgress(object sender, ElapsedEventArgs e)
        {
            if (DownloadProgressDialog != null && !IsTimerTerminated)
            {
                DownloadStatus status = 0;
                DownloadPausedReason reason = 0;
                try
                {
                    var progress = 0;
                    using (DownloadManager.Query query = new DownloadManager.Query())
                    {
                        query.SetFilterById(DownloadId);

                        using (var cursor = DownloadMgr.InvokeQuery(query))
                        {
                            // An empty cursor, for example after the download was removed, skips
                            // this tick entirely and the dialog keeps its last state.
                            if (cursor != null && cursor.MoveToFirst())
                            {
                                reason = 0;

                                //  pause reason
                                status = (DownloadStatus)cursor.GetInt(cursor.GetColumnIndex("status"));
                                // The reason column is read only for non-running states, and it is
                                // shown later only for a failed download.
                                if (status != DownloadStatus.Running)
                                {
                                    reason = (DownloadPausedReason)cursor.GetInt(cursor.GetColumnIndex("reason"));
                                }

                                //  bytes
                                var tempTotalBytes = cursor.GetInt(cursor.GetColumnIndex("total_size"));
                                // TotalBytes only ever grows during one download, because
                                // DownloadManager can report -1 or 0 for total_size before the
                                // server sends a length. That keeps the percentage from jumping
                                // when a later poll reads a smaller total.
                                TotalBytes = tempTotalBytes > TotalBytes ? tempTotalBytes : TotalBytes;
                                DownloadedBytes = cursor.GetInt(cursor.GetColumnIndex("bytes_so_far"));
                                try
                                {
                                    if (TotalBytes > 0)
                                    {
                                        // The 100L widening keeps the product in long range:
                                        // 30,000,000 bytes of 60,000,000 is 3,000,000,000 before
                                        // division, above int's 2,147,483,647, and gives 50.
                                        progress = (int)((DownloadedBytes * 100L) / TotalBytes);
                                        ConsoleLogger.Output.Info(progress + "% Downloaded", "CynoTo");
                                    }
                                    else
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            Android.Widget.Toast.MakeText(this, "Total Bytes: " + TotalBytes.ToString(), Android.Widget.ToastLength.Long);
                                        });
                                    }
                                }
                                catch (Java.Lang.Exception javaEx)
                                {
                                    var message = javaEx.Message;
                                    Android.Util.Log.Error("CynoTo", "Error while reading download progress:\n" + message);
                                }
                                catch (Exception ex)
                                {
                                    var message = ex.Message;
                                    Android.Util.Log.Error("CynoTo", "Error while reading download progress:\n" + message);
                                }


                                RunOnUiThread(() =>
                                {
                                    if (DownloadProgressDialog != null)
                                    {
                                        // The title stays empty while running or while bytes are
                                        // still short of the total, and becomes "Downloading
                                        // <status>" otherwise.
                                        var downloadingTitle = status == DownloadStatus.Running || DownloadedBytes < TotalBytes
                                                                    ? ""
                                                                    : string.Format("Downloading {0}{1}", status, System.Environment.NewLine);

                                        // A 0 percent result leaves the dialog indeterminate, so a
                                        // download with an unknown total keeps the spinner-like
                                        // bar.
                                        if (progress > 0)
                                        {
                                            if (DownloadProgressDialog.Handle != IntPtr.Zero)
                                            {
                                                DownloadProgressDialog.Indeterminate = false;
                                                DownloadProgressDialog.Progress = progress;
                                                DownloadProgressDialog.SetMessage(string.Format("{0}{1}% Downloaded",
                                                                                                downloadingTitle, progress));
                                            }
                                        }

                                        // A download counts as ended when it succeeded with all
                                        // known bytes received, or when it failed. It is then
                                        // handed to DownloadCompleted on the UI thread, and
                                        // OnDownloadCompleted's guard keeps the receiver from
                                        // handling it a second time.
                                        if ((status == DownloadStatus.Successful && DownloadedBytes >= TotalBytes) || status == DownloadStatus.Failed)
                                        {
                                            ConsoleLogger.Output.Info("Download Status: " + status.ToString(), "CynoTo");
                                            // show progress as Indeterminate
                                            if (DownloadProgressDialog.Handle != IntPtr.Zero)
                                            {
                                                var finalStatus = status == DownloadStatus.Successful
                                                                     ? "Completed\nAdding data to application."
                                                                     : string.Format("Failed{0}", reason != 0 ? " : " + reason.ToString() : "");
                                                DownloadProgressDialog.SetMessage(string.Format("Download {0}", finalStatus));
                                                DownloadProgressDialog.Indeterminate = true;
                                            }
                                            DownloadCompleted(DownloadId, status, DownloadDatasetId, DownloadSelectedDataSubsetId);
                                        }
                                    }

                                });
                            }

                            // The cursor is closed explicitly as well as by the using block.
                            if (cursor != null)
                                cursor.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("CynoTo", "Error while updating progress :\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Defaults to a failed response with "File Not Found." when the dataset file is absent.
        /// Otherwise it passes ProcessDownloadedData both the file's full bytes and an open stream
        /// on the same file, together with the dataset ids.
        /// </summary>
        private async Task<ActionToPerform> UpdateToDatabase(int datasetId = 0, int selectedDataSubsetId = 0)
        {
            ActionToPerform response = new ActionToPerform();
            response.SetAction(false, "File Not Found.", 0);
            if (System.IO.File.Exists(DownloadedFilePath))
            {
                var contents = System.IO.File.ReadAllBytes(DownloadedFilePath);

                using (var fileStream = new FileStream(DownloadedFilePath, FileMode.Open))
                {
                    response = await WebAPIManager.DataDownloadManager.ProcessDownloadedData(fileStream, contents, datasetId, selectedDataSubsetId);
                    fileStream.Close();
                }
            }

            return response;
        }

        /// <summary>
        /// Detaches the handler before disposing, so no new tick reaches UpdateDownloadProgress;
        /// the field keeps the disposed timer, and IsTimerTerminated covers a tick that is already
        /// running.
        /// </summary>
        private void TerminateDownloadTimer()
        {
            if (Timer != null)
            {
                Timer.Elapsed -= UpdateDownloadProgress;
                Timer.Dispose();
            }
        }

        /// <summary>
        /// Stops polling and releases DownloadManager. After this, IsDownloadInProgress sees a null
        /// manager and relies only on IsDataProcessingInProgress.
        /// </summary>
        private void CleanDownloadObjects()
        {
            TerminateDownloadTimer();

            if (DownloadMgr != null)
            {
                DownloadMgr.Dispose();
                DownloadMgr = null;
            }
        }

        /// <summary>
        /// Hides the soft keyboard only when some view has focus, because the window token comes
        /// from that view.
        /// </summary>
        public void HideKeyBoard()
        {
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            if (inputManager != null && CurrentFocus != null)
                inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Apply writes the flag in the background, so the call returns before the value reaches
        /// disk.
        /// </summary>
        private void SetStopMessagesFlag(bool isStop)
        {
            var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);
            var prefKey = global::Android.App.Application.Context.GetString(Resource.String.stop_messges_key);
            using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
            {
                using (var editor = preferences.Edit())
                {
                    editor.PutBoolean(prefKey, isStop);
                    editor.Apply();
                }
            }
        }

        /// <summary>
        /// Reads the same private preference file and key as SetStopMessagesFlag; false when never
        /// written.
        /// </summary>
        private bool GetStopMessageFlag()
        {
            var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);
            var prefKey = global::Android.App.Application.Context.GetString(Resource.String.stop_messges_key);
            using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
            {
                return preferences.GetBoolean(prefKey, false);
            }
        }

        /// <summary>
        /// Opens the vendor's web page in whatever app handles ActionView for that link.
        /// </summary>
        internal void PurchaseScratchCard()
        {
            var uri = Android.Net.Uri.Parse("https://www.drugapp-vendor.example/app/");
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        /// <summary>
        /// Static and built on Application.Context so it can be used without an activity instance;
        /// it returns "" when no serial was stored, and the reset paths write "" back.
        /// </summary>
        public static string LastSIMSerialNumber
        {
            get
            {
                var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);
                var prefKey = global::Android.App.Application.Context.GetString(Resource.String.sim_serial_no_key);
                using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
                {
                    return preferences.GetString(prefKey, "");
                }
            }
            set
            {
                var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);
                var prefKey = global::Android.App.Application.Context.GetString(Resource.String.sim_serial_no_key);
                using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
                {
                    using (var editor = preferences.Edit())
                    {
                        editor.PutString(prefKey, value);
                        editor.Apply();
                    }
                }
            }
        }

        /// <summary>
        /// Stored flag in the private preference file; false when never written, and writes use
        /// Apply.
        /// </summary>
        public static bool IsSIMChanged
        {
            get
            {
                var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);
                var prefKey = global::Android.App.Application.Context.GetString(Resource.String.is_sim_changed_key);
                using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
                {
                    return preferences.GetBoolean(prefKey, false);
                }
            }
            set
            {
                var preferenceFileName = global::Android.App.Application.Context.GetString(Resource.String.cynoto_preference_file);
                var prefKey = global::Android.App.Application.Context.GetString(Resource.String.is_sim_changed_key);
                using (var preferences = global::Android.App.Application.Context.GetSharedPreferences(preferenceFileName, FileCreationMode.Private))
                {
                    using (var editor = preferences.Edit())
                    {

                        editor.PutBoolean(prefKey, value);
                        editor.Apply();
                    }
                }
            }
        }


        /// <summary>
        /// Reports whether exit should be blocked: the ads download, then the dataset download,
        /// then data processing, in that order. When the answer is true it also shows the warning
        /// toast, which ExitApplication relies on for its user message.
        /// </summary>
        public bool IsDownloadInProgress()
        {
            bool isDownloadInProgress = false;
            DownloadStatus? currentStatus = 0;
            // With DownloadMgr null the result is null, and a null status matches none of the
            // in-progress values.
            currentStatus = DownloadMgr?.GetDownloadStatus(AdsDownloadId, out string localFilePathUri);

            if (currentStatus == DownloadStatus.Pending ||
                currentStatus == DownloadStatus.Paused ||
                currentStatus == DownloadStatus.Running)
                isDownloadInProgress = true;

            if (!isDownloadInProgress)
            {
                currentStatus = DownloadMgr?.GetDownloadStatus(DownloadId, out string filePath);
                if (currentStatus == DownloadStatus.Pending ||
                    currentStatus == DownloadStatus.Paused ||
                    currentStatus == DownloadStatus.Running)
                    isDownloadInProgress = true;

            }
            if (!isDownloadInProgress)
                isDownloadInProgress = IsDataProcessingInProgress;

            if (isDownloadInProgress)
                Android.Widget.Toast.MakeText(this, Resource.String.warn_not_exit_on_update, Android.Widget.ToastLength.Long).Show();

            return isDownloadInProgress;
        }
        /// <summary>
        /// Blocks navigation only during data processing, showing a toast and returning true; a
        /// download that is still running does not block it here.
        /// </summary>
        public bool IsDisableNavigation()
        {
            if (IsDataProcessingInProgress)
            {
                Android.Widget.Toast.MakeText(this, "Data is updating, please try later", Android.Widget.ToastLength.Long).Show();
                return true;
            }
            return false;
        }

    }
}
