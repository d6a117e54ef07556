/*
 * Lets the user enter a scratch card number and subscribe the device with it, or use the skip
 * button to pick a country dataset or subset instead, and then downloads data. Submitting checks
 * the digits locally, then calls ScratchCardManager with a false flag. If phone verification is
 * required, it opens the verify screen. That screen's result comes back through OnActivityResult
 * and SelectRequiredAction, which repeat the call with true. Every successful path ends in
 * DownloadData, which fetches a download token and uses the returned action to open another screen
 * or start the native download.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.WebAPIManager;
using Newtonsoft.Json;
using DrugInteractionApp.DAL;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Because orientation and screen size changes are declared here, rotating the device does not
    /// recreate the activity, so the typed number and an open picker are kept.
    /// </summary>
    [Activity(Label = "Enter Scratch Card Number", Exported = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ScratchCardActivity : BaseActivity
    {
        Button btnCancel;
        Button btnSubscription;
        Button btnSubmit;
        Button btnChangePhoneNumber;
        EditText scratchCardBox;
        LinearLayout scratchCardSkipCountriesLayout;
        ExpandableListView exlvCountries;
        EDAScratchCardSkipCountries CardSkipCountriesAdapter;
        string deviceId;
        /// <summary>
        /// selectedDataset and selectedDataSet are separate fields: the group-click path sets the
        /// first, and the child-click path sets the second.
        /// </summary>
        DatasetViewModel selectedDataset;
        DatasetViewModel selectedDataSubset;
        public string btnCancelText;
        DatasetViewModel selectedDataSet;
        string PhoneNumber;
        /// <summary>
        /// True only between the handler rewriting the box text and the TextChanged event that this
        /// rewrite raises.
        /// </summary>
        bool editSkip = false;
        ActionToPerform action;
        /// <summary>
        /// The digits-only card number is kept after a submit that needs phone verification, so
        /// SelectRequiredAction can subscribe with it again.
        /// </summary>
        string validatedScratchCard;
        /// <summary>
        /// Datasets loaded by skip1; the group and child click handlers index into this field by
        /// group position.
        /// </summary>
        List<DatasetViewModel> listOfDataSet;
        DatasetViewModel country;
        DatasetViewModel countrySubset;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ScratchCardView);
            // A number passed in by the caller takes priority; the stored profile number is the
            // fallback.
            PhoneNumber = Intent.GetStringExtra("PhoneNumber");
            if (PhoneNumber == null)
                PhoneNumber = AppProfileViewModel.PhoneNumber;
            TextView textView = FindViewById<TextView>(Resource.Id.textView2);
            // Only free-data users see their registered number and the change-phone button; for
            // everyone else both are hidden.
            if (AppProfileViewModel.IsFreeData() && textView != null)
            {
                // With {1} as a line break and {0} as the number, the number appears on the line
                // below the label.
                textView.SetText(String.Format("You are registered with: {1}{0}", PhoneNumber, System.Environment.NewLine), TextView.BufferType.Normal);
            }
            else
            {
                btnChangePhoneNumber = FindViewById<Button>(Resource.Id.btnChangePhone);
                if (btnChangePhoneNumber != null)
                    btnChangePhoneNumber.Visibility = ViewStates.Gone;
                if (textView != null)
                    textView.Visibility = ViewStates.Gone;
            }
            this.SetTheme(Resource.Style.Theme_Dialog_Translucent);
            scratchCardBox = FindViewById<EditText>(Resource.Id.scratch_card_editBox);
            btnCancel = this.FindViewById(Resource.Id.skipBtn) as Button;
            DeviceManager deviceManager = new DeviceManager();
            deviceId = deviceManager.GetDeviceId();
            btnSubmit = this.FindViewById(Resource.Id.submitBtn) as Button;
            scratchCardSkipCountriesLayout = this.FindViewById(Resource.Id.scratch_card_country) as LinearLayout;
            // The country picker starts hidden; skip1 shows it, and Back hides it again.
            scratchCardSkipCountriesLayout.Visibility = ViewStates.Gone;

            exlvCountries = this.FindViewById(Resource.Id.expandedListView) as ExpandableListView;
            // A caller may relabel the cancel button. The label then decides whether the button
            // closes this screen or opens the picker, in both BtnCancel_Click and OnKeyDown.
            btnCancelText = Intent.GetStringExtra("Cancel");
            if (btnCancelText != null)
            {
                btnCancel.Text = btnCancelText;
            }

            btnSubscription = FindViewById<Button>(Resource.Id.btnSubscribe_ScratchCard);
            if (!AppProfileViewModel.IsFreeData())
            {
                btnSubscription.Visibility = ViewStates.Gone;
            }
            else
            {
                btnSubscription.Enabled = true;
                btnSubscription.Click += BtnSubscription_Click;
            }
            scratchCardBox.TextChanged += ScratchCardBox_TextChanged;
            btnSubmit.Click += BtnSubmit_Click;
            btnCancel.Click += BtnCancel_Click;

            // Looked up again because the free-data branch above never assigns this field; the
            // handler is attached even when the button was hidden.
            btnChangePhoneNumber = FindViewById<Button>(Resource.Id.btnChangePhone);
            if (btnChangePhoneNumber != null)
            {

                btnChangePhoneNumber.Click += ChangePhoneNumber;
            }
        }
        private void ChangePhoneNumber (object sender, EventArgs e)
        {
            ResetApplicationWithConfirmation(AppProfileViewModel.GetProfile().IsDataExist);
        }
        /// <summary>
        /// Rewrites the box as digits only, in groups of four separated by dashes, with the caret
        /// at the end.
        /// </summary>
        private void ScratchCardBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!editSkip)
            {
                var start = e.Start;
                string eValue = new string(e.Text.Where(x => Char.IsDigit(x)).ToArray());
                if (!string.IsNullOrEmpty(eValue))
                {
                    // At most 14 digits are kept; extra digits are dropped from the end.
                    if (eValue.Length > 14)
                        eValue = eValue.Substring(0, 14);
                    // Each insert lengthens the string by one, so stepping by 5 puts a dash after
                    // every fourth digit: "12345678901234" gets dashes at 4, 9 and 14 and becomes
                    // "1234-5678-9012-34".
                    for (int i = 4; i < eValue.Length; i += 5)
                    {
                        eValue = eValue.Insert(i, "-");
                    }
                }
                // Setting Text raises TextChanged again at once; with the flag set, that nested
                // call only clears it instead of reformatting in a loop.
                editSkip = true;
                scratchCardBox.Text = eValue;
                if (scratchCardBox.Text != null)
                {
                    var len = scratchCardBox.Text.Length;
                    // Replacing the text moves the caret, so it is put back at the end for typing
                    // to continue.
                    scratchCardBox.SetSelection(len);
                }
            }
            else
                editSkip = false;
        }

        private void BtnSubscription_Click(object sender, EventArgs e)
        {
            PurchaseScratchCard();
        }

        /// <summary>
        /// Back always reports handled; with the picker open it only returns to card entry. Other
        /// keys go on to the default handling.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                Button btn = this.FindViewById(Resource.Id.skipBtn) as Button;
                if (scratchCardSkipCountriesLayout.Visibility == ViewStates.Visible)
                {
                    ActionBar.Title = "Enter Scratch Card Number";
                    scratchCardSkipCountriesLayout.Visibility = ViewStates.Gone;
                }
                else if(btn != null)
                {
                    // The button label decides: "cancel" closes this screen, "skip" exits the app,
                    // and any other label uses normal back handling. The match ignores case and
                    // spaces here, whereas BtnCancel_Click matches "Cancel" exactly.
                    switch (btn.Text.ToLower().Trim())
                    {
                        case "cancel":
                            Finish();
                            base.OnKeyDown(keyCode, e);
                            break;
                        case "skip":
                            ExitApplication();
                            break;
                        default:
                            base.OnBackPressed();
                            break;
                    }
                    
                }
            }
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }
        private async void BtnSubmit_Click(object sender, EventArgs e)
        {
            HideKeyBoard();
            var scratchCardProgress = ProgressDialog.Show(this, "Please Wait", "Validating Scratch Card", true);
            DeviceManager manager = new DeviceManager();
            scratchCardBox = FindViewById<EditText>(Resource.Id.scratch_card_editBox);
            string scratchCardNum = scratchCardBox.Text;
            // The formatting dashes and any spaces are stripped, so "1234-5678-9012-34" is checked
            // as "12345678901234".
            scratchCardNum = scratchCardNum.Replace("-", "");
            scratchCardNum = scratchCardNum.Replace(" ", "");

            action = new ActionToPerform();

            InputValidator inputValidator = new InputValidator();
            FuncResult validationResult = inputValidator.ValidateScratchCardNumber(scratchCardNum);
            if (validationResult.IsSuccessful)
            {
                string deviceId = manager.GetDeviceId();
                // The flag is false on this first call; the later calls, made once no verification
                // is needed or after it succeeds, pass true.
                action = await ScratchCardManager.SubscribeScratchCard(scratchCardNum, deviceId, false, IsSIMChanged);
            }
            else
            {
                // A local validation failure is turned into a failed action, so the single error
                // branch below shows its reason.
                action.SetAction(false, validationResult.Reason, RequiredAction.None);
            }
            if (action.IsSuccessful)
            {
                scratchCardProgress.Hide();
                scratchCardProgress.Dismiss();
                if (action.IsVerificationRequired)
                {
                    // Saved for SelectRequiredAction, which runs only after the verify screen
                    // returns.
                    validatedScratchCard = scratchCardNum;
                    VerifyPhoneNumberVC(PhoneNumber, null, null);
                    Android.Util.Log.Info("Phone Number:", String.Format("Phone Number : {0}", PhoneNumber));
                }
                else
                {
                    // No verification is needed, so the subscribe is repeated straight away with
                    // true, followed by the download if it succeeds.
                    action = await ScratchCardManager.SubscribeScratchCard(scratchCardNum, deviceId, true, IsSIMChanged);
                    if (action.IsSuccessful)
                    {
                        await DownloadData();
                    }
                    else
                    {
                        PopUp("Error", action.Error, "Ok", null, null);
                    }
                }
            }
            else
            {
                scratchCardProgress.Hide();
                scratchCardProgress.Dismiss();
                PopUp("Error", action.Error, "Ok", null, null);
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            HideKeyBoard();
            // Exact, case-sensitive match on "Cancel"; any other label, such as one passed in
            // through the "Cancel" extra, opens the country picker.
            if ((sender as Button).Text == "Cancel")
            {
                Finish();
            }
            else
            {
                skip1();
            }
        }
        /// <summary>
        /// Loads all datasets and shows the expandable picker, or a generic error if the list is
        /// null or empty. The adapter and click handlers are created only on the first successful
        /// load. The adapter keeps the list it was built with, while the click handlers read
        /// listOfDataSet, which each call replaces.
        /// </summary>
        public async void skip1()
        {
            HideKeyBoard();
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Loading.", true);
            listOfDataSet = await DatasetViewModel.GetAll();
            progressDialog.Hide();
            progressDialog.Dismiss();
            // The title changes even when no data came back.
            ActionBar.Title = "Select Country";
            if (listOfDataSet != null && listOfDataSet.Count > 0)
            {
                scratchCardSkipCountriesLayout.Visibility = ViewStates.Visible;
                if (CardSkipCountriesAdapter == null)
                {
                    CardSkipCountriesAdapter = new EDAScratchCardSkipCountries(this, listOfDataSet);
                    exlvCountries.SetAdapter(CardSkipCountriesAdapter);
                    exlvCountries.GroupClick += ExlvCountries_GroupClick;
                    exlvCountries.ChildClick += ExlvCountries_ChildClick;
                }
            }
            else
            {
                HttpValidator validator = new HttpValidator();
                string message = validator.GetError("", false);
                PopUp("Error", message, "Ok", null, null);

            }
        }

        /// <summary>
        /// A group with subsets opens or closes on tap. A group without subsets downloads that
        /// whole dataset at once, with both selected fields pointing at the group itself.
        /// </summary>
        private async void ExlvCountries_GroupClick(object sender, ExpandableListView.GroupClickEventArgs e)
        {
            country = listOfDataSet.ElementAt(e.GroupPosition);
            bool isExpanded = exlvCountries.IsGroupExpanded(e.GroupPosition);
            if (country.DataSubsets != null && country.DataSubsets.Count > 0)
            {
                if (country.DataSubsets != null && !isExpanded)
                {
                    exlvCountries.ExpandGroup(e.GroupPosition);
                }
                else
                {
                    exlvCountries.CollapseGroup(e.GroupPosition);
                }
            }
            else
            {
                //download data
                selectedDataset = country;
                selectedDataSubset = country;
                await DownloadData(selectedDataset);
            }
        }
        /// <summary>
        /// Downloads the parent dataset narrowed to the tapped subset, passing the subset's
        /// DatasetId as the subset id.
        /// </summary>
        private async void ExlvCountries_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            countrySubset = listOfDataSet.ElementAt(e.GroupPosition);
            selectedDataSet = countrySubset;
            selectedDataSubset = countrySubset.DataSubsets[e.ChildPosition];
            await DownloadData(selectedDataSet, selectedDataSubset.DatasetId);
        }

        /// <summary>
        /// Saves the phone number to the profile, then asks for a download token for the given
        /// dataset and subset. A null dataset is sent as id 0, and the subset id defaults to 0, so
        /// a call after a card subscribe sends 0 and 0.
        /// </summary>
        async Task DownloadData(DatasetViewModel datasetToDownload = null, int selectedDataSubsetId = 0)
        {
            AppProfileViewModel.PhoneNumber = PhoneNumber;
            var selectedDatasetId = datasetToDownload != null ? datasetToDownload.DatasetId : 0;
            var downloadDataProgress = ProgressDialog.Show(this, "Downloading", "It may take few minutes.\nPlease be patient.", true);
            ActionToPerform dataDownloadAction = await DataDownloadManager.GetDownloadToken(deviceId, selectedDatasetId, selectedDataSubsetId);
            if (dataDownloadAction.IsSuccessful)
            {
                downloadDataProgress.Hide();
                downloadDataProgress.Dismiss();
                // Only NoDataAvailable, AlreadyRegistered, NoSubscription and CynoTo lead
                // anywhere; any other value, including None and AlreadyDownloaded, leaves the user
                // here with the dialog closed.
                switch (dataDownloadAction.ActionDetail)
                {
                    case RequiredAction.None:
                        break;
                    case RequiredAction.AlreadyDownloaded:
                        break;
                    case RequiredAction.NoDataAvailable:
                        LaunchActivity(typeof(LogInActivity));
                        break;
                    case RequiredAction.AlreadyRegistered:
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("PhoneNumber", PhoneNumber);
                        LaunchActivity(typeof(RegisterActivity), parameters);
                        break;
                    case RequiredAction.NoSubscription:
                        LaunchActivity(typeof(ScratchCardActivity));
                        break;
                    case RequiredAction.CynoTo:
                        // Uses the token that DataDownloadManager holds from the request above,
                        // with the same dataset and subset ids.
                        DownloadDataNative(DataDownloadManager.DownloadToken, selectedDatasetId, selectedDataSubsetId, true);
                        break;
                }
            }
            else
            {
                downloadDataProgress.Hide();
                downloadDataProgress.Dismiss();
                PopUp("Error", dataDownloadAction.Error, "Ok", null, null);
            }
        }

        protected override void OnDestroy()
        {
            // Detaches the submit, cancel and picker click handlers, so those views no longer call
            // into this activity.
            if (btnSubmit != null)
                btnSubmit.Click -= BtnSubmit_Click;
            if (btnCancel != null)
                btnCancel.Click -= BtnCancel_Click;
            if (exlvCountries != null)
            {
                exlvCountries.ChildClick -= ExlvCountries_ChildClick;
                exlvCountries.GroupClick -= ExlvCountries_GroupClick;
            }
            base.OnDestroy();
        }
        /// <summary>
        /// Only an Ok return from the verify-phone request is handled. Its result arrives as JSON
        /// under "VerifyActionResult" and is turned back into an ActionToPerform. A parse failure
        /// shows an error popup built from the exception message.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == (int)ActivityResult.VerifyPhone && resultCode == Result.Ok)
            {
                string strVerifyActionResult = data.GetStringExtra("VerifyActionResult");
                ActionToPerform loginVerifyActionResult;
                try
                {
                    loginVerifyActionResult = JsonConvert.DeserializeObject<ActionToPerform>(strVerifyActionResult);
                    SelectRequiredAction(loginVerifyActionResult);
                }
                catch (Exception ex)
                {
                    string exception = ex.Message;
                    HttpValidator validator = new HttpValidator();
                    string message = validator.GetError(exception);
                    PopUp("Error", message, "Ok", null, null);
                }
            }
        }

        /// <summary>
        /// After a successful verification, subscribes with true using the card number saved in
        /// BtnSubmit_Click, then downloads. A failed verification result does nothing here.
        /// </summary>
        private async void SelectRequiredAction(ActionToPerform loginVerifyActionResult)
        {
            Android.Util.Log.Info("Phone Number:", String.Format("Phone Number : {0}", PhoneNumber));
            if (loginVerifyActionResult.IsSuccessful)
            {
                var SubscribeProgress = ProgressDialog.Show(this, "Please Wait", "Subscribing to Data", true);
                action = await ScratchCardManager.SubscribeScratchCard(validatedScratchCard, deviceId, true, IsSIMChanged);
                if (action.IsSuccessful)
                {
                    SubscribeProgress.Hide();
                    SubscribeProgress.Dismiss();
                    // The profile number is filled only when empty here, though DownloadData sets
                    // it again anyway.
                    if (String.IsNullOrEmpty(AppProfileViewModel.PhoneNumber))
                        AppProfileViewModel.PhoneNumber = PhoneNumber;
                    await DownloadData();
                    Android.Util.Log.Info("Phone Number:", String.Format("Phone Number : {0}", PhoneNumber));
                }
                else
                {
                    SubscribeProgress.Hide();
                    SubscribeProgress.Dismiss();
                    PopUp("Error", action.Error, "Ok", null, null);
                }
            }
        }
    }
}
