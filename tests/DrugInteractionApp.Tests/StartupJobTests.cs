/*
 * Drives the app on a simulated device through its start-up screens, asserting on the text dumps
 * of each screen that `AppDriver` returns after every command. Most tests run against a local
 * server from `TestServer.StartAsync`. The helpers build on each other: `RegisterOnServer` creates
 * the account over HTTP, `LogIn` submits the number, `AtTheScratchCard` combines the two, and
 * `DownloadFreeData` continues from the scratch card to the main screen.
 * `BaseWebAPIManager.serverRootURL`, `Device.Settings` and `Device.Crashes` are static, so each
 * test starts its server before any call that reaches it, and tests restore any root they change.
 */
using System.Net.Http.Json;
using AndroidDevice;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.WebAPIModel;
using Newtonsoft.Json;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The start-up jobs on the device stand-in against the server replacement: splash and login, registration,
    /// phone verification by SMS, the scratch card, the free-data download and import, and the second start.
    /// </summary>
    public class StartupJobTests
    {
        /// <summary>
        /// `LogIn` types the local form 0712345678 without picking a country, and the registration
        /// test shows the app stores it as this international number.
        /// </summary>
        private const string Phone = "+254712345678";

        /// <summary>An account made on the server from another phone, as a registration there leaves it.</summary>
        private static async Task RegisterOnServer(string deviceId)
        {
            // The root set by `TestServer.StartAsync` ends in "/api/", so the relative path below
            // resolves under it. A server must already be running, or the post fails.
            using var http = new HttpClient { BaseAddress = BaseWebAPIManager.serverRootURL };
            // The body is sent with System.Net.Http.Json, while the reply is read with Newtonsoft
            // below.
            var reply = await http.PostAsync("authen/createaccount", JsonContent.Create(new CreateAccountRequestModel
            {
                PhoneNumber = Phone, DeviceId = deviceId, DeviceInfo = "other phone", FirstName = "Ann", LastName = "Otieno",
                Email = "ann@example.org", Profession = "Nurse", ApplicationId = 1
            }));
            // If the server refuses the account, the test stops here, before any app is driven.
            Assert.True(JsonConvert.DeserializeObject<CreateAccountResponseModel>(await reply.Content.ReadAsStringAsync()).IsValid);
        }

        /// <summary>The profile the app stored on the phone, read with the test's own copy of the core.</summary>
        private static AppProfileViewModel StoredProfile(string dataFolder)
        {
            // This points the test's own core at the phone's database under `dataFolder`. The
            // switch stays in effect, so the later `SetProfile` in the second-start test writes to
            // that same phone database.
            CoreFixture.UsePhoneDatabase(dataFolder);
            return AppProfileViewModel.GetProfile();
        }

        /// <summary>Types the Kenyan number, ticks the terms and logs in; the screen that follows.</summary>
        private static string LogIn(AppDriver app)
        {
            app.Do("type phoneNumber 0712345678");
            app.Do("check termsCheck");
            // The returned dump is the screen shown after the press: registration for a new
            // number, or the scratch card or code verification for a known one.
            return app.Do("click loginBtn");
        }

        /// <summary>A registered number logging in on the phone it registered from reaches the scratch-card screen.</summary>
        private static async Task<AppDriver> AtTheScratchCard()
        {
            // The account and the app use the same device id, so the login counts as the
            // registering phone; the SMS tests use "device-2" to get verification instead.
            await RegisterOnServer("device-1");
            var app = new AppDriver(deviceId: "device-1");
            var screen = LogIn(app);
            // The screen dump is passed as the failure message, so a wrong screen shows what
            // appeared instead.
            Assert.True(screen.StartsWith("== ScratchCardActivity"), screen);
            return app;
        }

        /// <summary>Skip, the dataset's group, then its subset named: the download and import up to the main screen.</summary>
        private static string DownloadFreeData(AppDriver app, string country)
        {
            // Skipping the scratch card opens the sample-data list, and its header is checked
            // before any item is picked.
            Assert.Contains("TextView lblListHeader \"Sample data\"", app.Do("click skipBtn"));
            // Index 0 opens the first dataset group, which exposes its subsets by name.
            app.Do("pick expandedListView 0");
            // Picking a subset starts the download and import, and the returned dump is the screen
            // that follows them.
            return app.Do("pick expandedListView \"" + country + "\"");
        }

        [Fact]
        public void TheSplashHandsOverToTheLoginScreenAndLeavesNoHistory()
        {
            // No server is started here, because nothing in this test contacts one.
            using var app = new AppDriver();

            Assert.StartsWith("== LogInActivity", app.Screen);
            Assert.Contains("EditText phoneNumber", app.Screen);
            Assert.Contains("CheckBox termsCheck \"\" [ ]", app.Screen);
            Assert.Contains("Button loginBtn \"Log In\"", app.Screen);
            // The local database already exists once the login screen is up.
            Assert.True(File.Exists(Path.Combine(app.DataFolder, "Documents", "DrugInteraction.db")));
            // Back on the first screen asks to leave the app: the splash is not behind it.
            Assert.Contains("-- AlertDialog \"Application Exit\"", app.Do("back"));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task LogInChecksTheNumberAndTheTermsThenSendsANewNumberToRegister()
        {
            await using var server = await TestServer.StartAsync();
            using var app = new AppDriver();

            // An empty number is reported before the country check and the terms check.
            Assert.Contains("\"Please enter your phone number.\"", app.Do("click loginBtn"));
            app.Do("click \"Ok\"");
            app.Do("pick countrySpinner \"Ghana\"");
            app.Do("type phoneNumber 0712345678");
            // A Kenyan-style number is rejected while Ghana is selected, which shows the number is
            // validated against the chosen country.
            Assert.Contains("\"This is not a valid phone number of the selected country.\"", app.Do("click loginBtn"));
            app.Do("click \"Ok\"");
            app.Do("pick countrySpinner \"Kenya\"");
            // The terms check comes only after the number is valid for the country.
            Assert.Contains("\"You must agree to Terms of Service first.\"", app.Do("click loginBtn"));
            app.Do("click \"Ok\"");
            app.Do("check termsCheck");

            // The number is not registered on this fresh server, so login moves on to
            // registration.
            var screen = app.Do("click loginBtn");
            Assert.StartsWith("== RegisterActivity", screen);
            Assert.Contains("TextView txtProfession hint=\"Select your profession\"", screen);
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task RegisteringADoctorAsksForASpecialityThenOpensTheScratchCard()
        {
            await using var server = await TestServer.StartAsync();
            using var app = new AppDriver();
            LogIn(app);
            app.Do("type firstNameInput Amina");
            app.Do("type lastNameInput Otieno");
            app.Do("type emailInput amina@example.org");

            // The profession is required before anything is sent.
            Assert.Contains("\"You must choose a profession\"", app.Do("click btnRegister"));
            app.Do("click \"ok\"");
            app.Do("click txtProfession");
            // Choosing Doctor adds a specialization field, which then becomes required in its
            // turn.
            Assert.Contains("TextView txtSpecialization hint=\"Select your specialization\"", app.Do("pick ProfessionList \"Doctor\""));
            Assert.Contains("\"You must choose a specialization\"", app.Do("click btnRegister"));
            app.Do("click \"ok\"");
            app.Do("click txtSpecialization");
            app.Do("pick ProfessionList \"Cardiology\"");
            // Without a connection the registration fails; another speciality is picked before the next press.
            var root = BaseWebAPIManager.serverRootURL;
            // The root is swapped just for this one press and put back on the next line, so the
            // later press reaches the test server again.
            BaseWebAPIManager.serverRootURL = new Uri("http://127.0.0.1:9/api/");
            Assert.Contains("Internet connection failed.", app.Do("click btnRegister"));
            BaseWebAPIManager.serverRootURL = root;
            app.Do("click \"Ok\"");
            app.Do("click txtSpecialization");
            // This later pick is the one saved: the server records profession and specialization
            // joined by a bar.
            app.Do("pick ProfessionList \"Paediatrics\"");

            var screen = app.Do("click btnRegister");
            Assert.StartsWith("== ScratchCardActivity \"Enter Scratch Card Number\"", screen);
            Assert.Contains("TextView textView2 \"You are registered with: \\n+254712345678\"", screen);
            // The profile is saved on the phone as well as on the server.
            Assert.Equal("amina@example.org", StoredProfile(app.DataFolder).Email);
            Assert.Equal("Doctor|Paediatrics", server.State.FindAccount(Phone).Profession);
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task AnotherPhoneOfTheNumberIsVerifiedByTheServersSms()
        {
            await using var server = await TestServer.StartAsync();
            await RegisterOnServer("device-1");
            using var app = new AppDriver(deviceId: "device-2");
            // The verification screen waits for the SMS; the console shows it once the wait for idle gives up.
            Device.Settings.IdleTimeout = TimeSpan.FromSeconds(5);

            var screen = LogIn(app);
            // A second device for a registered number gets code verification instead of the
            // scratch card.
            Assert.Contains("== CodeVerificationActivity", screen);
            Assert.Contains("TextView txtVerificationStatus \"Verifying +254712345678\\nPlease Wait..\"", screen);
            // The server writes each SMS as a JSON file in its outbox, and `Single` also asserts
            // that exactly one was sent.
            var sms = JsonConvert.DeserializeAnonymousType(File.ReadAllText(Directory.GetFiles(server.SmsOutbox).Single()), new { From = "", Body = "" });

            // The timeout is raised so the handling of the SMS and the screen change that follows
            // have time to finish.
            Device.Settings.IdleTimeout = TimeSpan.FromSeconds(30);
            // The sms command delivers the server's sender and body, and a correct code leads
            // straight to the scratch card.
            Assert.StartsWith("== ScratchCardActivity", app.Do("sms " + sms.From + " " + sms.Body));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task WithoutTheRightSmsTheVerificationFailsOnScreenAndLoginStays()
        {
            await using var server = await TestServer.StartAsync();
            await RegisterOnServer("device-1");
            using var app = new AppDriver(deviceId: "device-2");
            Device.Settings.IdleTimeout = TimeSpan.FromSeconds(5);
            LogIn(app);
            // The real sender is read here only so the wrong code comes from the server's number.
            var sms = JsonConvert.DeserializeAnonymousType(File.ReadAllText(Directory.GetFiles(server.SmsOutbox).Single()), new { From = "", Body = "" });

            // A wrong code from the server's number is not taken; the wait runs out (60 s, the server's estimate).
            app.Do("sms " + sms.From + " Your verification code is 000000");
            app.Do("wait 60");
            // "screen" returns the current dump without acting, after the wait has let the failure
            // dialog appear.
            var screen = app.Do("screen");
            Assert.Contains("-- AlertDialog \"Verification Failed\"", screen);
            Assert.Contains("The code sent to +254712345678 did not arrive.", screen);
            // Dismissing the failure returns the user to the login screen.
            Assert.StartsWith("== LogInActivity", app.Do("click \"Ok\""));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task AScratchCardNeedsFourteenDigitsAndTheLicenceCheckRefusesIt()
        {
            await using var server = await TestServer.StartAsync();
            using var app = await AtTheScratchCard();

            // The box formats digits into groups of four as they are typed, so 13 digits appear as
            // 1234-5678-9012-3.
            Assert.Contains("EditText scratch_card_editBox \"1234-5678-9012-3\"", app.Do("type scratch_card_editBox 1234567890123"));
            // Thirteen digits are refused on the phone, before any request is made.
            Assert.Contains("\"Invalid format\\nScratch Card Number must be 14 Digits (0-9) long.\"", app.Do("click submitBtn"));
            app.Do("click \"Ok\"");
            app.Do("type scratch_card_editBox 12345678901234");
            // Fourteen digits pass the format check, so this refusal comes from the server's
            // licence check.
            var screen = app.Do("click submitBtn");
            Assert.Contains("-- AlertDialog \"Error\"", screen);
            Assert.Contains("This scratch card is not valid: no subscription can be bought here.", screen);
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task SkipDownloadsTheFreeDataOfTheCountryPickedAndOpensTheMainScreen()
        {
            await using var server = await TestServer.StartAsync();
            using var app = await AtTheScratchCard();

            var screen = DownloadFreeData(app, "Ghana");
            Assert.StartsWith("== MainActivity", screen);
            // The main screen opens under an info dialog, and pressing OK shows the prescribing
            // info of the chosen country.
            Assert.Contains("-- AlertDialog \"Info\"", screen);
            Assert.Contains("CynoTo Prescribing Info - Ghana", app.Do("click \"OK\""));
            // The download's ad images are unpacked under Documents/AdImages.
            Assert.True(File.Exists(Path.Combine(app.DataFolder, "Documents", "AdImages", "clotrava_top.png")));
            // The downloaded files are removed from Downloads once the import is done.
            Assert.Empty(Directory.GetFiles(Path.Combine(app.DataFolder, "Downloads")));
            var profile = StoredProfile(app.DataFolder);
            Assert.True(profile.IsDataExist);
            // The chosen subset is stored by its id, which is 2 for Ghana in the sample data.
            Assert.Equal(2, profile.SelectedDataSubsetId);
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task ASecondStartGoesStraightToTheMainScreen()
        {
            await using var server = await TestServer.StartAsync();
            // The folder is kept after the first app is disposed, so later starts reuse its files.
            string dataFolder;
            using (var first = await AtTheScratchCard())
            {
                DownloadFreeData(first, "Kenya");
                dataFolder = first.DataFolder;
            }

            // The same device id and folder make this a second start of the same installation.
            using (var second = new AppDriver(deviceId: "device-1", dataFolder: dataFolder))
            {
                Assert.StartsWith("== MainActivity", second.Screen);
                // The main screen shows the dataset's disclaimer on start.
                Assert.Contains("\"This is made-up sample data for trying the app. Do not use it for medical decisions.\"", second.Screen);
                Assert.Contains("CynoTo Prescribing Info - Kenya", second.Do("click \"OK\""));
            }

            // With no country chosen yet (as a download of a dataset listed without its subsets leaves it), the
            // start asks for one.
            var profile = StoredProfile(dataFolder);
            // Zero stands for no chosen subset, and `SetProfile` writes it to the phone database
            // selected by `StoredProfile`.
            profile.SelectedDataSubsetId = 0;
            AppProfileViewModel.SetProfile(profile, false);
            using var third = new AppDriver(deviceId: "device-1", dataFolder: dataFolder);
            // Instead of the main screen, this start lists the countries to choose from.
            Assert.Contains("TextView lblListItem \"Ghana\"", third.Screen);
            // Picking a country here leads on to the main screen.
            Assert.StartsWith("== MainActivity", third.Do("pick lvCountries \"Ghana\""));
            Assert.Contains("CynoTo Prescribing Info - Ghana", third.Do("click \"OK\""));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task CancellingTheRegistrationKeepsTheNumbersCountry()
        {
            await using var server = await TestServer.StartAsync();
            using var app = new AppDriver(phoneNumber: "+233244123456");
            app.Do("pick countrySpinner \"Ghana\"");
            app.Do("type phoneNumber 0244123456");
            app.Do("check termsCheck");
            Assert.StartsWith("== RegisterActivity", app.Do("click loginBtn"));

            // Cancelling registration goes back to the login screen.
            var screen = app.Do("click btnCancel");
            // The country and the number shown are the Ghanaian ones, not the Kenyan defaults the
            // other tests rely on.
            Assert.Contains("TextView lblListItem \"Ghana (+233)\"", screen);
            Assert.Contains("EditText phoneNumber \"+233244123456\"", screen);
            // The number is still unregistered, so logging in again opens registration once more.
            Assert.StartsWith("== RegisterActivity", app.Do("click loginBtn"));
        }
    }
}
