/*
 * Tests of the navigation drawer and the start-up checks, each driving the app through console
 * commands and asserting on the printed screen. Tests that download data copy the sample data
 * folder, start a test server on it and make the app's first start against that server.
 * PublishNewer then edits the copy so that the next update check finds a newer dataset. Restart
 * starts the app again on the same data folder. Every test ends by checking that the device
 * recorded no crashes.
 */
using AndroidDevice;
using DrugInteractionApp.DAL;
using static DrugInteractionApp.Tests.MainScreen;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The navigation drawer's jobs and the start-up checks, on the device stand-in against the server replacement.
    /// </summary>
    public class DrawerJobTests
    {
        /// <summary>
        /// The row's title and subtitle, joined by \n and quoted as the console prints them.
        /// </summary>
        private const string SubscribeRow = "\"Subscribe to Data\\nYou are using the free sample data. Subscribe to get the full data.\"";

        /// <summary>The app's own first start against the server (its download leads to the main screen).</summary>
        private static AppDriver Install(TestServer server) => OnMainScreen(FirstStart(new AppDriver(smsInbox: server.SmsOutbox)));

        /// <summary>
        /// Searches for "Dol" and opens the price info of Dolvenna, then returns the screen so the
        /// caller can assert on the price line.
        /// </summary>
        private static string PriceOfDolvenna(AppDriver app)
        {
            Open(app, "Dol");
            return app.Do("click btnPriceInfoAndBrandInfo");
        }

        /// <summary>
        /// Makes the dataset of a copied data folder newer than anything downloaded so far (its subsets dated a
        /// second ahead) with another Kenyan retail price of Dolvenna 500 mg.
        /// </summary>
        private static void PublishNewer(string folder, decimal dolvennaRetailPrice) => TestServer.ChangeDataset(folder, dataset =>
        {
            // Both date keys of each subset are set one second ahead, so the dataset is newer than
            // the one just downloaded.
            foreach (var subset in dataset["DataSubsets"])
                subset["e"] = subset["j"] = DateTime.UtcNow.AddSeconds(1);
            // Only the first row with b and g both equal to 1 is changed, and First throws if
            // there is none.
            dataset["ItemPrices"].First(x => (int)x["b"] == 1 && (int)x["g"] == 1)["d"] = dolvennaRetailPrice;
        });

        [Fact]
        public async Task SelectCountryRestartsTheMainScreenOnTheOtherSubset()
        {
            using var app = await MainScreen.StartAsync();
            app.Do("click btnDrawer");
            app.Do("click \"Select Country\"");
            Assert.Contains("TextView lblListItem \"Kenya\"", app.Screen);
            Assert.Contains("TextView lblListItem \"Ghana\"", app.Screen);
            // The current country only closes the list.
            Assert.DoesNotContain("-- AlertDialog", app.Do("pick lvCountries 0"));
            Assert.Contains("Prescribing Info - Kenya\"", app.Screen);

            app.Do("click btnDrawer");
            app.Do("click \"Select Country\"");
            // Picking the other country shows an Info dialog, and the main screen then restarts on
            // Ghana.
            Assert.Contains("\"Info\"", app.Do("pick lvCountries 1"));
            OnMainScreen(app);
            Assert.Contains("Prescribing Info - Ghana\"", app.Screen);
            Assert.Contains("Tablet 500 mg: 20 tablets: GHS 12\"", PriceOfDolvenna(app));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task FontSizeResizesTheTextsAndOkKeepsItForTheNextStart()
        {
            var app = await MainScreen.StartAsync();
            PriceOfDolvenna(app);
            app.Do("click btnDrawer");
            // The slider starts at 40 of 100, and picking 80 gives 18sp text.
            Assert.Contains("SeekBar sbSizeSlider progress=40/100", app.Do("click \"Font Size\""));
            app.Do("pick sbSizeSlider 80");
            Assert.Contains("TextView textfontsize \"Sample text\" size=18sp", app.Screen);
            Assert.Contains("TextView txtBrandName \"Dolvenna Norvale Pharma\" size=18sp", app.Screen);
            Assert.Contains("TextView txtContents \"Paracetamol tablets and syrup\" size=18sp", app.Screen);
            app.Do("click \"ok\"");

            // Only the driver that Restart returns is under using.
            using var second = OnMainScreen(Restart(app));
            Assert.Contains("TextView txtBrandName \"Dolvenna Norvale Pharma\" size=18sp", PriceOfDolvenna(second));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task UpdateAsksTheServerAndDownloadsANewerDataset()
        {
            // A copy is used, so the edits made by PublishNewer never reach the shared sample.
            string data = TestServer.CopyOfSampleData();
            await using var server = await TestServer.StartAsync(data);
            var app = Install(server);
            app.Do("click btnDrawer");
            // The first start has just checked, so the row's label carries today's date.
            string lastChecked = string.Format("\"Update Last Checked {0:dd/MM/yyyy}\"", DateTime.Now);
            Assert.Contains("\"Data is already updated.\"", app.Do("click " + lastChecked));
            app.Do("click \"Ok\"");

            // With the newer dataset published, the same row now starts a background download,
            // which brings the KES 130 price.
            PublishNewer(data, 130m);
            app.Do("click btnDrawer");
            Assert.Contains("toast: Updated data is being downloaded in the background.", app.Do("click " + lastChecked));
            OnMainScreen(app);
            Assert.Contains("Prescribing Info - Kenya\"", app.Screen);
            Assert.Contains("Tablet 500 mg: 20 tablets: KES 130\"", PriceOfDolvenna(app));

            // A week later the start checks in the background, after its delay.
            PublishNewer(data, 140m);
            // The app is stopped before this process opens its database, then the last check is
            // moved back eight days so the next start checks again.
            app.Dispose();
            CoreFixture.UsePhoneDatabase(app.DataFolder);
            AppProfileViewModel.LastUpdateCheckDate = DateTime.Now.AddDays(-8);
            using var second = OnMainScreen(Restart(app, server));
            // The 16-second wait covers the delay before the background check.
            Assert.Contains("-- AlertDialog \"Data Update is available\"", second.Do("wait 16"));
            // Cancelling leaves a bell on the drawer button, and its "Update Pending" row
            // downloads the dataset later.
            Assert.Contains("ImageView btnDrawer image=bell_N", second.Do("click \"Cancel\""));
            second.Do("click btnDrawer");
            second.Do("click \"Update Pending\"");
            OnMainScreen(second);
            Assert.Contains("Tablet 500 mg: 20 tablets: KES 140\"", PriceOfDolvenna(second));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task AnUpdateTheAppCannotImportShowsItsErrorAndExitStillLeaves()
        {
            string data = TestServer.CopyOfSampleData();
            await using var server = await TestServer.StartAsync(data);
            using var app = Install(server);
            PublishNewer(data, 130m);
            // The newer dataset lacks BrandGenerics, so its import fails with "Download Failed".
            TestServer.ChangeDataset(data, dataset => dataset.Remove("BrandGenerics"));

            app.Do("click btnDrawer");
            Assert.Contains("-- AlertDialog \"Download Failed\"", app.Do(string.Format("click \"Update Last Checked {0:dd/MM/yyyy}\"", DateTime.Now)));
            app.Do("click \"Ok\"");
            app.Do("click btnDrawer");
            app.Do("click \"Exit\"");
            // Exit still reaches the home screen after the failed update.
            Assert.StartsWith("== (home screen)", app.Do("click \"OK\""));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task AFailedUpdateCheckShowsItsErrorAndAnInstallationTheServerLacksResetsTheApp()
        {
            // No server is running yet, so the check fails with "Internet connection failed."
            using var app = await MainScreen.StartAsync();
            // The label holds the stored last-check date, because the failed check does not change
            // it.
            string lastChecked = string.Format("click \"Update Last Checked {0:dd/MM/yyyy}\"", AppProfileViewModel.LastUpdateCheckDate);
            app.Do("click btnDrawer");
            Assert.Contains("-- AlertDialog \"Error\"\n   \"Internet connection failed.", app.Do(lastChecked));
            app.Do("click \"Ok\"");

            // The new server does not know this installation, so the check leads to a reset and
            // the login screen.
            await using var server = await TestServer.StartAsync();
            app.Do("click btnDrawer");
            Assert.Contains("-- AlertDialog \"Resetting Application\"", app.Do(lastChecked));
            Assert.StartsWith("== LogInActivity", app.Do("click \"Ok\""));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task ResetApplicationDeletesDataAndProfileAndShowsTheLogin()
        {
            using var app = await MainScreen.StartAsync();
            app.Do("click btnDrawer");
            Assert.Contains("-- AlertDialog \"Are you sure?\"", app.Do("click \"Reset Application\""));
            Assert.StartsWith("== LogInActivity", app.Do("click \"Yes\""));

            // The phone's database is opened in this process to check what the reset deleted.
            CoreFixture.UsePhoneDatabase(app.DataFolder);
            Assert.True(AppProfileViewModel.IsLoginRequired);
            Assert.False(AppProfileViewModel.GetProfile().IsDataExist);
            Assert.Empty(DataSubset.GetAll());
            // No folders remain under Documents.
            Assert.Empty(Directory.GetDirectories(Path.Combine(app.DataFolder, "Documents")));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task SubscribeHelpAndExitOpenWhatTheyName()
        {
            using var app = await MainScreen.StartAsync();
            app.Do("click btnDrawer");
            Assert.Contains("opened: http://faq.example/Product/FAQMobile", app.Do("click \"Help & Usage\""));
            // The subscribe row opens a screen whose skipBtn reads "Cancel" and returns to
            // MainActivity.
            Assert.Contains("Button skipBtn \"Cancel\"", app.Do("click " + SubscribeRow));
            Assert.Contains("opened: https://www.drugapp-vendor.example/app/", app.Do("click btnSubscribe_ScratchCard"));
            Assert.StartsWith("== MainActivity", app.Do("click skipBtn"));

            app.Do("click btnDrawer");
            Assert.Contains("-- AlertDialog \"Application Exit\"", app.Do("click \"Exit\""));
            Assert.StartsWith("== (home screen)", app.Do("click \"OK\""));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task AnotherSimOnTheNextStartHasTheNumberVerifiedBeforeTheUpdate()
        {
            string data = TestServer.CopyOfSampleData();
            await using var server = await TestServer.StartAsync(data);
            var app = Install(server);
            PublishNewer(data, 130m);
            // The restart uses another SIM serial, so the number must be verified again before the
            // update.
            using var second = OnMainScreen(Restart(app, server, "89000000000000000002"));
            second.Do("click btnDrawer");
            second.Do(string.Format("click \"Update Last Checked {0:dd/MM/yyyy}\"", DateTime.Now));

            // The stored preferences hold the new serial, with IsSimChanged cleared after
            // verification, and the update brings the KES 130 price.
            var preferences = File.ReadAllText(Path.Combine(second.DataFolder, "shared_prefs", "ApplicationPrefs.xml"));
            Assert.Contains("<string name=\"SimSerialNumber\">89000000000000000002</string>", preferences);
            Assert.Contains("<boolean name=\"IsSimChanged\" value=\"false\" />", preferences);
            Assert.Contains("Tablet 500 mg: 20 tablets: KES 130\"", PriceOfDolvenna(OnMainScreen(second)));
            Assert.Empty(Device.Crashes);
        }
    }
}
