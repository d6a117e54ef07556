/*
 * Calls the core's managers as the app does and checks their results against TestServer, with a
 * few direct HTTP calls to the same server. Tests begin with FreshInstall, a new database with its
 * profile read, or with StartRegistered, which also starts the server and registers +254712345678
 * on device-1. State passes between calls through the local profile (GUID, dates, selected
 * subset), the static DownloadToken, the load flags and BaseWebAPIManager.serverRootURL. Two tests
 * point that root at a path with no API, and one points it at a closed port and restores it in a
 * finally block.
 */
using System.Net.Http.Json;
using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.WebAPIModel;
using Newtonsoft.Json;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The web API jobs through the core's managers against the server replacement on a loopback port.
    /// </summary>
    public class ServerJobTests
    {
        private const string Phone = "+254712345678";
        private const string Device = "device-1";

        /// <summary>A fresh app database whose profile has been read, as the app's start reads it.</summary>
        private static void FreshInstall()
        {
            CoreFixture.NewDatabase();
            AppProfile.GetProfile();
        }

        /// <summary>
        /// The server is started after the database is renewed, and the number is registered with
        /// an asserted success, so tests begin with an account on device-1; the caller disposes the
        /// returned server.
        /// </summary>
        private static async Task<TestServer> StartRegistered()
        {
            FreshInstall();
            var server = await TestServer.StartAsync();
            // The profession goes in as "Doctor|Cardiology", two parts joined by a pipe.
            var registered = await AuthenManager.RegisterAsync(Phone, Device, "test device", "Ann", "Otieno", "Doctor|Cardiology", "ann@example.org");
            Assert.True(registered.IsSuccessful, registered.Error);
            return server;
        }

        [Fact]
        public async Task LogInWithANewNumberAsksToCreateAnAccount()
        {
            FreshInstall();
            await using var server = await TestServer.StartAsync();
            // On a fresh server the number is unknown, so log in returns CreateAccount without
            // verification.
            var action = await AuthenManager.LogInAsync(Phone, Device, false, "test device");
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.CreateAccount, action.ActionDetail);
            Assert.False(action.IsVerificationRequired);
        }

        [Fact]
        public async Task RegisterStoresTheInstallationAndGoesToTheScratchCard()
        {
            FreshInstall();
            await using var server = await TestServer.StartAsync();
            var action = await AuthenManager.RegisterAsync(Phone, Device, "test device", "Ann", "Otieno", "Doctor|Cardiology", "ann@example.org");
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.EnterScratchCard, action.ActionDetail);
            Assert.False(action.IsVerificationRequired);
            // Guid.Parse throws on a malformed value, so this checks that registration stored a
            // real, non-empty GUID in the profile.
            Assert.NotEqual(Guid.Empty, Guid.Parse(AppProfileViewModel.GetProfile().GUID));
            Assert.Equal("ann@example.org", AppProfileViewModel.GetProfile().Email);
        }

        [Fact]
        public async Task LogInWithARegisteredNumberKeepsItsInstallation()
        {
            await using var server = await StartRegistered();
            string guid = AppProfileViewModel.GetProfile().GUID;
            // Wiping the local database after registering acts as a reinstall. The server still
            // knows the number and device, and the same GUID comes back.
            FreshInstall();
            var action = await AuthenManager.LogInAsync(Phone, Device, false, "test device");
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.EnterScratchCard, action.ActionDetail);
            Assert.False(action.IsVerificationRequired);
            Assert.Equal(guid, AppProfileViewModel.GetProfile().GUID);

            // On a database whose profile has not been read yet.
            CoreFixture.NewDatabase();
            // Log in must also work on a database whose profile is unread and store the same GUID.
            Assert.Equal(RequiredAction.EnterScratchCard, (await AuthenManager.LogInAsync(Phone, Device, false, "test device")).ActionDetail);
            Assert.Equal(guid, AppProfileViewModel.GetProfile().GUID);
        }

        [Fact]
        public async Task LogInFromAnotherDeviceAsksForVerificationUntilTheInstallationIsEnabled()
        {
            await using var server = await StartRegistered();
            string firstGuid = AppProfileViewModel.GetProfile().GUID;
            FreshInstall();
            // A second device with the same number needs verification and gets a new installation
            // GUID.
            var action = await AuthenManager.LogInAsync(Phone, "device-2", false, "other device");
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.EnterScratchCard, action.ActionDetail);
            Assert.True(action.IsVerificationRequired);
            Assert.NotEqual(firstGuid, AppProfileViewModel.GetProfile().GUID);

            // Once the installation is marked verified, log in with false no longer asks for
            // verification, while the same call with true still does.
            Assert.True((await AuthenManager.SetInstallationVerifiedTrue()).IsSuccessful);
            Assert.False((await AuthenManager.LogInAsync(Phone, "device-2", false, "other device")).IsVerificationRequired);
            Assert.True((await AuthenManager.LogInAsync(Phone, "device-2", true, "other device")).IsVerificationRequired);
        }

        [Fact]
        public async Task ScratchCardIsRefusedWithAReason()
        {
            await using var server = await StartRegistered();
            // Both values of isSubscribeRequest are refused with EnterScratchCard and an error
            // text, and the profile stays on free data.
            foreach (bool isSubscribeRequest in new[] { false, true })
            {
                var action = await ScratchCardManager.SubscribeScratchCard("12345678901234", Device, isSubscribeRequest, false);
                Assert.False(action.IsSuccessful);
                Assert.Equal(RequiredAction.EnterScratchCard, action.ActionDetail);
                Assert.False(string.IsNullOrEmpty(action.Error));
            }
            Assert.True(AppProfileViewModel.IsFreeData());
        }

        [Fact]
        public async Task ScratchCardGivesAnErrorTextWhenTheServerAnswersWithAnErrorStatus()
        {
            await using var server = await StartRegistered();
            BaseWebAPIManager.serverRootURL = new Uri(BaseWebAPIManager.serverRootURL, "../no-such-api/");
            var action = await ScratchCardManager.SubscribeScratchCard("12345678901234", Device, false, false);
            Assert.False(action.IsSuccessful);
            Assert.Equal(RequiredAction.EnterScratchCard, action.ActionDetail);
            Assert.False(string.IsNullOrEmpty(action.Error));
        }

        [Fact]
        public async Task GetAllListsTheFreeDatasetsWithTheirCountries()
        {
            FreshInstall();
            await using var server = await TestServer.StartAsync();
            // The sample data has one dataset, id 1, with two subsets: Kenya as 1 and Ghana as 2.
            var datasets = await DatasetViewModel.GetAll();
            var dataset = Assert.Single(datasets);
            Assert.Equal(1, dataset.DatasetId);
            Assert.Equal(new[] { "Kenya", "Ghana" }, dataset.DataSubsets.Select(x => x.DatasetName));
            Assert.Equal(new[] { 1, 2 }, dataset.DataSubsets.Select(x => x.DatasetId));
        }

        /// <summary>
        /// The import waits for the load flags; the test sets them as the app's loaders would.
        /// </summary>
        [Fact]
        public async Task DownloadTokenThenTheDownloadFillsTheDatabase()
        {
            await using var server = await StartRegistered();
            // Dataset 0 and subset 0 are refused and leave DownloadToken as an empty string.
            var refused = await DataDownloadManager.GetDownloadToken(Device, 0, 0);
            Assert.False(refused.IsSuccessful);
            Assert.Equal("", DataDownloadManager.DownloadToken);

            // Dataset 1 with subset 2 gets a token, and the test fetches the file by the token
            // path itself rather than through the manager.
            var issued = await DataDownloadManager.GetDownloadToken(Device, 1, 2);
            Assert.True(issued.IsSuccessful, issued.Error);
            using var http = new HttpClient { BaseAddress = BaseWebAPIManager.serverRootURL };
            string tokenPath = "download/downloadontoken/" + DataDownloadManager.DownloadToken;
            byte[] bytes = await http.GetByteArrayAsync(tokenPath);

            // Setting the flags lets the import go on. The finally block clears them so later
            // tests in the process do not start with them set.
            Category.isNamesLoaded = Category.isDataLoaded = DrugViewModel.IsDataLoaded = true;
            try
            {
                // The import gets the bytes both as a stream and as an array, with the same
                // dataset and subset as the token.
                var imported = await DataDownloadManager.ProcessDownloadedData(new MemoryStream(bytes), bytes, 1, 2);
                Assert.True(imported.IsSuccessful, imported.Error);
            }
            finally
            {
                Category.isNamesLoaded = Category.isDataLoaded = DrugViewModel.IsDataLoaded = false;
            }
            Assert.Equal(new[] { "Kenya", "Ghana" }, DataSubset.GetAll().Select(x => x.DataSubsetName));
            Assert.True(AppProfileViewModel.GetProfile().IsDataExist);
            // Subset 2, the one in the token request, becomes the selected subset.
            Assert.Equal(2, AppProfileViewModel.GetProfile().SelectedDataSubsetId);

            // The import ends the token (fire and forget).
            for (int i = 0; i < 50 && (await http.GetAsync(tokenPath)).IsSuccessStatusCode; i++)
                await Task.Delay(100);
            // The loop above polls up to 50 times, 100 ms apart (about five seconds), until the
            // token path stops answering with success; this last request must fail.
            Assert.False((await http.GetAsync(tokenPath)).IsSuccessStatusCode);
        }

        /// <summary>
        /// isMultiThreadedPossible false takes the path that does not wait for DrugViewModel.IsDataLoaded.
        /// </summary>
        [Fact]
        public async Task IsUpdateAvailableWhenTheDatasetIsNewerThanTheDownload()
        {
            await using var server = await StartRegistered();
            Assert.True((await DataDownloadManager.GetDownloadToken(Device, 1, 1)).IsSuccessful);
            string guid = AppProfileViewModel.GetProfile().GUID;

            // An older download date makes the check answer DownloadData. A download dated now
            // gives None with IsSuccessful false.
            AppProfileViewModel.SetProfile(new AppProfileViewModel { GUID = guid, IsDataExist = true, DataDownloadDate = new DateTime(2024, 4, 1), DataUpdateCheck = DateTime.Now }, false);
            var action = await DataUpdateManager.IsUpdateAvailable(false, false);
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.DownloadData, action.ActionDetail);

            AppProfileViewModel.SetProfile(new AppProfileViewModel { GUID = guid, IsDataExist = true, DataDownloadDate = DateTime.Now, DataUpdateCheck = DateTime.Now }, false);
            action = await DataUpdateManager.IsUpdateAvailable(false, false);
            Assert.False(action.IsSuccessful);
            Assert.Equal(RequiredAction.None, action.ActionDetail);

            // A GUID the server never issued gets ResetApplication.
            AppProfileViewModel.SetProfile(new AppProfileViewModel { GUID = Guid.NewGuid().ToString(), IsDataExist = true, DataDownloadDate = DateTime.Now }, false);
            Assert.Equal(RequiredAction.ResetApplication, (await DataUpdateManager.IsUpdateAvailable(false, false)).ActionDetail);

            // An error status is a failed check with its error text, not "already updated".
            BaseWebAPIManager.serverRootURL = new Uri(BaseWebAPIManager.serverRootURL, "../no-such-api/");
            action = await DataUpdateManager.IsUpdateAvailable(false, false);
            Assert.False(action.IsSuccessful);
            Assert.False(string.IsNullOrEmpty(action.Error));
        }

        [Fact]
        public async Task IsUpdateAvailableOfflineAfterAMonthAsksToReset()
        {
            FreshInstall();
            // Binding port 0 makes the system pick a free loopback port. Stopping the listener
            // right after leaves that port closed, so requests to it fail to connect.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            var previousRoot = BaseWebAPIManager.serverRootURL;
            BaseWebAPIManager.serverRootURL = new Uri("http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port + "/api/");
            closed.Stop();
            try
            {
                // With the download and the last check both 40 days old and the server
                // unreachable, the check asks for a reset and names the 40 days in its error.
                AppProfileViewModel.SetProfile(new AppProfileViewModel { GUID = Guid.NewGuid().ToString(), IsDataExist = true, DataDownloadDate = DateTime.Now.AddDays(-40), DataUpdateCheck = DateTime.Now.AddDays(-40) }, false);
                var action = await DataUpdateManager.IsUpdateAvailable(false, false);
                Assert.Equal(RequiredAction.ResetApplication, action.ActionDetail);
                Assert.Contains("40 days", action.Error);
            }
            finally
            {
                // Restoring the root lets later tests reach the server again.
                BaseWebAPIManager.serverRootURL = previousRoot;
            }
        }

        [Fact]
        public async Task ChangePhoneNumberMovesTheInstallation()
        {
            await using var server = await StartRegistered();
            string guid = AppProfileViewModel.GetProfile().GUID;
            // Changing the number returns ResetApplication. The installation then belongs to the
            // new number, which logs in with the same GUID, while the old number is asked to
            // create an account.
            var action = await AuthenManager.ChangePhoneNumber("+254798765432", Device);
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.ResetApplication, action.ActionDetail);

            var newNumber = await AuthenManager.LogInAsync("+254798765432", Device, false, "test device");
            Assert.Equal(RequiredAction.EnterScratchCard, newNumber.ActionDetail);
            Assert.Equal(guid, AppProfileViewModel.GetProfile().GUID);
            Assert.Equal(RequiredAction.CreateAccount, (await AuthenManager.LogInAsync(Phone, Device, false, "test device")).ActionDetail);
        }

        [Fact]
        public async Task SubmitVerificationRecordsTheOutcomeOfTheCodeSent()
        {
            FreshInstall();
            await using var server = await TestServer.StartAsync();
            using var http = new HttpClient { BaseAddress = BaseWebAPIManager.serverRootURL };
            // The code is requested over HTTP directly, with the number and the country code KE.
            var reply = await http.PostAsJsonAsync("verification/requestcode", new PhoneNumVerRequestModel { PhoneNumber = Phone, CountryCode = "KE" });
            var sent = JsonConvert.DeserializeObject<PhoneNumVerResponseModel>(await reply.Content.ReadAsStringAsync());
            Assert.True(sent.IsValid, sent.Error);

            // The SMS as SmsReceiver reads it: the code at the end of the body, the sender among the dedicated numbers.
            string file = Assert.Single(Directory.GetFiles(server.SmsOutbox, Phone.TrimStart('+') + "_*.json"));
            var sms = JsonConvert.DeserializeAnonymousType(File.ReadAllText(file), new { From = "", To = "", Body = "" });
            Assert.EndsWith(sent.Code.ToString(), sms.Body);
            // With its leading "+" written as "00", the sender must match one of the dedicated
            // numbers in the reply.
            Assert.Contains(sms.From.Replace("+", "00"), sent.DedicatedNumbers);

            var verification = new VerificationManager();
            // Submitting with true succeeds. A second submission with false fails with an error
            // text.
            var action = await verification.SubmitVerification(true);
            Assert.True(action.IsSuccessful, action.Error);
            var nothingPending = await verification.SubmitVerification(false);
            Assert.False(nothingPending.IsSuccessful);
            Assert.False(string.IsNullOrEmpty(nothingPending.Error));
        }
    }
}
