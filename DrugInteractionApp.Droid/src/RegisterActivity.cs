/*
 * Collects registration details for a phone number sent by the login screen. Profession, and for
 * doctors a specialization, are picked from string-array dialogs, and the register button sends
 * them with name and email to RegisterAsync. The result is kept in the action field, and
 * SelectRequiredAction routes on its ActionDetail to login, registration again or the scratch card
 * screen, copying values into intent extras. Without a phone-number extra the screen returns to
 * login. When verification is required it starts first and its outcome comes back through
 * OnActivityResult before routing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.WebAPIModel;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.DAL;
using static DrugInteractionApp.BaseController;
using static DrugInteractionApp.AppProfileViewModel;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace DrugInteractionApp.Droid
{
    [Activity(Label = "RegisterActivity", Theme = "@android:style/Theme.Holo.Light", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation, Exported = false)]
    public class RegisterActivity : BaseActivity
    {
        /// <summary>
        /// Empty until a profession is tapped; registerBtn_Click refuses to send while it is empty.
        /// </summary>
        public string selectedProfession = "";

        /// <summary>
        /// Read only when the profession is Doctor, where an empty value blocks registration.
        /// </summary>
        public string selectedSpecialization = "";

        private ListView ProfessionList;

        private ListView SpecializationList;

        private TextView messageBox;

        private EditText emailBox;

        private EditText firstBox;

        private EditText lastBox;

        private Spinner professionBox;

        private Spinner SpecializationBox;

        private Button registerBtn;

        private Button cancelBtn;

        string phoneNumber;

        string deviceInfo;

        /// <summary>
        /// Parsed from the login screen's extra; when true, a successful registration also calls
        /// SetInstallationVerifiedTrue.
        /// </summary>
        bool isVerificationPending;

        ArrayAdapter adapter;

        private TextView txtProfession;

        TextView txtSpecialization;

        LinearLayout SpecializationLayout;

        /// <summary>
        /// Result of the last RegisterAsync call; SelectRequiredAction reads its ActionDetail,
        /// including when verification returns later.
        /// </summary>
        ActionToPerform action;

        private ProgressDialog registerProgress;

        /// <summary>
        /// The picker dialog currently open; each picker replaces it and each item click dismisses
        /// it.
        /// </summary>
        private AlertDialog alert = null;

        /// <summary>
        /// Hold the strings shown in the open picker so an item click can map its position back to
        /// text.
        /// </summary>
        List<string> listofprofession;
        List<string> listofspecialization;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            this.ActionBar.Hide();
            SetContentView(Resource.Layout.Register_Screen);

            // The key is a string resource shared with the sending screen, so both sides must use
            // the same resource.
            phoneNumber = Intent.GetStringExtra(GetString(Resource.String.phone_value));
            // Finish only schedules closing, so the rest of OnCreate still runs with a null
            // number.
            if (phoneNumber == null)
            {
                Intent intent = new Intent(this, typeof(LogInActivity));
                StartActivity(intent);
                this.Finish();
            }
            deviceInfo = Intent.GetStringExtra(GetString(Resource.String.device_info_value));
            // Falls back to this device's own info when the extra is missing or blank.
            deviceInfo = string.IsNullOrWhiteSpace(deviceInfo) ? new DeviceManager().DeviceInfo : deviceInfo;
            string isVerificationPendingString = Intent.GetStringExtra(GetString(Resource.String.isVarificationPending_value));
            // Absent or unparsable text leaves the flag false.
            if (isVerificationPendingString != null)
            {
                bool.TryParse(isVerificationPendingString, out isVerificationPending);
            }

            messageBox = (TextView)FindViewById(Resource.Id.messageBox);
            emailBox = (EditText)FindViewById(Resource.Id.emailInput);
            firstBox = (EditText)FindViewById(Resource.Id.firstNameInput);
            lastBox = (EditText)FindViewById(Resource.Id.lastNameInput);
            txtProfession = FindViewById<TextView>(Resource.Id.txtProfession);
            txtSpecialization = FindViewById<TextView>(Resource.Id.txtSpecialization);
            
            registerBtn = (Button)FindViewById(Resource.Id.btnRegister);
            cancelBtn = (Button)FindViewById(Resource.Id.btnCancel);
          SpecializationLayout = (LinearLayout)FindViewById(Resource.Id.SpecializationLayout);

            TextView firstNameLabel = FindViewById<TextView>(Resource.Id.firstName);
            TextView lastNameLabel = FindViewById<TextView>(Resource.Id.textView2);
            // The labels copy the first-name box's pixel text size so they match it; this is
            // skipped if any of these views is missing.
            if (txtProfession != null && firstNameLabel != null && firstBox != null && lastNameLabel != null && txtSpecialization != null)
            {
                firstNameLabel.SetTextSize(Android.Util.ComplexUnitType.Px, firstBox.TextSize);
                txtProfession.SetTextSize(Android.Util.ComplexUnitType.Px, firstBox.TextSize);
                lastNameLabel.SetTextSize(Android.Util.ComplexUnitType.Px, firstBox.TextSize);
                txtSpecialization.SetTextSize(Android.Util.ComplexUnitType.Px, firstBox.TextSize);
            }
            txtProfession.Click += Profession_Click;
            txtSpecialization.Click += Specialization_Click;
            registerBtn.Click += registerBtn_Click;
            cancelBtn.Click += cancelBtn_Click;
        }
        private void Profession_Click(object sender, System.EventArgs e)
        {
            ProfessionPopUp();
        }

        private void Specialization_Click(object sender, System.EventArgs e)
        {
            SpecializationPopUp();
        }
        /// <summary>
        /// Builds a dialog around a freshly inflated list filled from the professiontype string
        /// array. The first Create is replaced once the view is set, so only the second dialog is
        /// shown. Each call inflates a new ListView, so the click handler attaches to that new
        /// list.
        /// </summary>
        void ProfessionPopUp()
        {
            var builder = new AlertDialog.Builder(this);

            alert = builder.Create();
            View view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ProfessionItemLayout, null);
            ProfessionList = view.FindViewById(Resource.Id.ProfessionList) as ListView;
            builder.SetView(view);
            alert = builder.Create();

            alert.SetTitle("");
            var professionT = Resources.GetStringArray(Resource.Array.professiontype);
             listofprofession = professionT.ToList();
            ProfessionAdapter adapter = new ProfessionAdapter(this, professionT.ToList());
            ProfessionList.Adapter = adapter;

            ProfessionList.ItemClick += ProfessionList_ItemClick;

            alert.Show();
        }
        /// <summary>
        /// Doctor shows the specialization row and any other profession hides it; an earlier
        /// specialization stays stored but is only sent for Doctor.
        /// </summary>
        private void ProfessionList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var profession = listofprofession.ElementAt(e.Position);
            selectedProfession = profession;
            txtProfession.Text = profession;
            ConsoleLogger.Output.Info("Profession Item Clicked", "CynoTo");
            if (profession == "Doctor")
            {
                ConsoleLogger.Output.Info("Profession Item Clicked Dcoitromn", "CynoTo");
                SpecializationLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                ConsoleLogger.Output.Info("Profession Item Clicked Else", "CynoTo");
                SpecializationLayout.Visibility = ViewStates.Gone;
            }
            alert.Dismiss();
        }

        /// <summary>
        /// Same pattern as ProfessionPopUp, reusing its layout and list id but filled from the
        /// Specialization string array.
        /// </summary>
        void SpecializationPopUp()
        {
            var builder = new AlertDialog.Builder(this);

            alert = builder.Create();
            View view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ProfessionItemLayout, null);
            SpecializationList = view.FindViewById(Resource.Id.ProfessionList) as ListView;
            builder.SetView(view);
            alert = builder.Create();

            alert.SetTitle("");
            var specilizationT = Resources.GetStringArray(Resource.Array.Specialization);
            listofspecialization = specilizationT.ToList();
            ProfessionAdapter adapter = new ProfessionAdapter(this, specilizationT.ToList());
            SpecializationList.Adapter = adapter;

            SpecializationList.ItemClick += SpecializationList_ItemClick;
            alert.Show();
        }
        private void SpecializationList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var specialization = listofspecialization.ElementAt(e.Position);
            selectedSpecialization = specialization;
            txtSpecialization.Text = specialization;
            alert.Dismiss();
        }

        /// <summary>
        /// Checks the choices, then calls RegisterAsync with the current field values. For example,
        /// Doctor with specialization X is sent as "Doctor|X", and any other profession is sent
        /// alone.
        /// </summary>
        private async void registerBtn_Click(System.Object sender, System.EventArgs e)
        {
            // Each missing choice shows both an alert and the inline message, then stops before
            // any request.
            if (selectedProfession == "")
            {
                Android.App.AlertDialog ab = new Android.App.AlertDialog.Builder(this).Create();
                ab.SetTitle("Error Message");
                ab.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                ab.SetMessage("You must choose a profession");
                ab.SetButton("ok", (s, ev) => { });
                ab.Show();
                messageBox.Text = "You must choose a profession";
                return;
            }
            string profession = selectedProfession;
            if (selectedProfession=="Doctor")
            {
                if (selectedSpecialization=="")
                {
                    Android.App.AlertDialog ab = new Android.App.AlertDialog.Builder(this).Create();
                    ab.SetTitle("Error Message");
                    ab.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                    ab.SetMessage("You must choose a specialization");
                    ab.SetButton("ok", (s, ev) => { });
                    ab.Show();
                    messageBox.Text = "You must choose a specialization";
                    return;
                }
                // Combined into the local value only, so a press after a failed request sends the
                // specialization chosen then.
                profession = selectedProfession + "|" + selectedSpecialization;
            }

            CreateAccountRequestModel request = new CreateAccountRequestModel();

            
            DeviceManager device = new DeviceManager();

            request.ApplicationId = AppProfileViewModel.ApplicationId; // ID 1 for Android, 2 for iOS
            request.DeviceId = device.GetDeviceId();

            emailBox.Text = emailBox.Text != null ? emailBox.Text.ToString() : "";

            request.Email = emailBox.Text;
            request.FirstName = firstBox.Text;
            request.LastName = lastBox.Text;
            request.PhoneNumber = phoneNumber;
            request.Profession = profession;

            request.ApplicationId = AppProfileViewModel.ApplicationId; // ID 1 for Android, 2 for iOS

            string deviceId = device.GetDeviceId();
            string email = emailBox.Text;
            string firstname = firstBox.Text;
            string lastname = lastBox.Text;

            registerProgress = ProgressDialog.Show(this, "Please Wait", "Creating your account.", true);

            // Overwrites action on each attempt; SelectRequiredAction reads it afterwards.
            action = await AuthenManager.RegisterAsync(phoneNumber, deviceId, deviceInfo, firstname, lastname, profession, email);


            if (action.IsSuccessful)
            {
                if (isVerificationPending)
                {
                    await AuthenManager.SetInstallationVerifiedTrue();
                }
                registerProgress.Dismiss();
                registerProgress.Dispose();
                registerProgress = null;
                ActionToPerform loginVerifyActionResult = new ActionToPerform();
                loginVerifyActionResult.IsSuccessful = true;
                bool isVerficationChecked = false;
                // When verification is needed, the verification screen opens and
                // SelectRequiredAction receives true, so it routes nothing now; OnActivityResult
                // routes once verification returns.
                if (action.IsVerificationRequired)
                {
                    isVerficationChecked = true;
                    VerifyPhoneNumberVC(phoneNumber);
                }
                SelectRequiredAction(loginVerifyActionResult, isVerficationChecked);
            }
            else
            {
                // On failure the error is shown and the form keeps its values for another attempt.
                registerProgress.Dismiss();
                registerProgress.Dispose();
                PopUp("Error", action.Error, "Ok");
            }
        }

        /// <summary>
        /// Detaches the handlers attached in OnCreate and the profession list's click handler.
        /// </summary>
        protected override void OnDestroy()
        {
            if (registerBtn != null)
            {
                registerBtn.Click -= registerBtn_Click;
            }
            if (ProfessionList != null)
            {
                ProfessionList.ItemClick -= ProfessionList_ItemClick;
            }
            if (txtProfession != null)
            {
                txtProfession.Click -= Profession_Click;
            }
            if (cancelBtn != null)
            {
                cancelBtn.Click -= cancelBtn_Click;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Back returns to login when the profile requires login; otherwise the app exits.
        /// </summary>
        public override void OnBackPressed()
        {
            MoveToLoginIfRequired();
        }

        /// <summary>
        /// Returns to login with IsForcedLogin "true" and the number, so the login form shows with
        /// terms ticked even when login is not otherwise required.
        /// </summary>
        private void cancelBtn_Click(System.Object sender, System.EventArgs e)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("IsForcedLogin", "true");
            values.Add("PhoneNumber", phoneNumber);
            LaunchActivity(typeof(LogInActivity), values);
        }

        private void MoveToLoginIfRequired()
        {
            if (AppProfileViewModel.IsLoginRequired)
            {
                Intent intent = new Intent(this, typeof(LogInActivity));
                StartActivity(intent);
                this.Finish();
            }
            else
            {
                ExitApplication();
            }
        }

        /// <summary>
        /// After a successful verification, routing runs with isVerificationChecked false, so
        /// SelectRequiredAction acts on the stored registration action.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == (int)ActivityResult.VerifyPhone && resultCode == Result.Ok)
            {
                string resultValue = data.GetStringExtra("VerifyActionResult");
                try
                {
                    ActionToPerform loginVerifyActionResult = Newtonsoft.Json.JsonConvert.DeserializeObject<ActionToPerform>(resultValue);
                    SelectRequiredAction(loginVerifyActionResult);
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
        /// Routes on action.ActionDetail from the registration call. Download only closes the
        /// progress dialog if one is still open, then reopens registration with no extras; that
        /// instance finds no phone number and goes back to login.
        /// </summary>
        private void SelectRequiredAction(ActionToPerform loginVerifyActionResult, bool isVerificationChecked = false)
        {
            Type nextActivity = typeof(RegisterActivity);
            Dictionary<string, string> values = new Dictionary<string, string>(); // To pass key-value pair during switching to another activity
            // Nothing happens when the result failed or when verification has just been started.
            if (loginVerifyActionResult.IsSuccessful && !isVerificationChecked)
            {
                switch (action.ActionDetail)
                {
                    case RequiredAction.DownloadData:
                        registerProgress?.Dismiss();
                        registerProgress?.Dispose();
                        break;
                    case RequiredAction.LogIn:
                        nextActivity = typeof(LogInActivity);
                        break;
                    case RequiredAction.CreateAccount:
                        values.Add(GetString(Resource.String.phone_value), phoneNumber);
                        values.Add(GetString(Resource.String.isVarificationPending_value), isVerificationPending.ToString());
                        nextActivity = typeof(RegisterActivity);
                        break;
                    case RequiredAction.EnterScratchCard:
                        values.Add(GetString(Resource.String.phone_value), phoneNumber);
                        nextActivity = typeof(ScratchCardActivity);
                        break;
                    // None and any unlisted value send the user back to login with no extras.
                    case RequiredAction.None:
                        nextActivity = typeof(LogInActivity);
                        break;
                    default:
                        nextActivity = typeof(LogInActivity);
                        break;
                }
                Intent intent = new Intent(this, nextActivity);
                // values is always a fresh dictionary here; the count check only skips PutExtra
                // for targets that got no extras.
                if (values != null && values.Count > 0)
                {
                    foreach (var keyValue in values)
                    {
                        intent.PutExtra(keyValue.Key, keyValue.Value);
                    }
                }
                StartActivity(intent);
                // Finishing means back from the next screen does not return to this form.
                this.Finish();
            }
        }
    }
}
