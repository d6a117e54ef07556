using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIManager;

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

        private static async Task<TestServer> StartRegistered()
        {
            FreshInstall();
            var server = await TestServer.StartAsync();
            var registered = await AuthenManager.RegisterAsync(Phone, Device, "test device", "Ann", "Otieno", "Doctor|Cardiology", "ann@example.org");
            Assert.True(registered.IsSuccessful, registered.Error);
            return server;
        }

        [Fact]
        public async Task ARegisteredNumberKeepsItsInstallationAndAnotherDeviceIsVerifiedUntilItsInstallationIsEnabled()
        {
            await using var server = await StartRegistered();
            string firstGuid = AppProfileViewModel.GetProfile().GUID;
            FreshInstall();
            // The device the number registered from keeps its installation.
            var sameDevice = await AuthenManager.LogInAsync(Phone, Device, false, "test device");
            Assert.True(sameDevice.IsSuccessful, sameDevice.Error);
            Assert.Equal(RequiredAction.EnterScratchCard, sameDevice.ActionDetail);
            Assert.False(sameDevice.IsVerificationRequired);
            Assert.Equal(firstGuid, AppProfileViewModel.GetProfile().GUID);

            FreshInstall();
            var action = await AuthenManager.LogInAsync(Phone, "device-2", false, "other device");
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.EnterScratchCard, action.ActionDetail);
            Assert.True(action.IsVerificationRequired);
            Assert.NotEqual(firstGuid, AppProfileViewModel.GetProfile().GUID);

            Assert.True((await AuthenManager.SetInstallationVerifiedTrue()).IsSuccessful);
            Assert.False((await AuthenManager.LogInAsync(Phone, "device-2", false, "other device")).IsVerificationRequired);
            Assert.True((await AuthenManager.LogInAsync(Phone, "device-2", true, "other device")).IsVerificationRequired);
        }

        [Fact]
        public async Task ScratchCardGivesAnErrorTextWhenTheServerAnswersWithAnErrorStatus()
        {
            await using var server = await StartRegistered();
            BaseWebAPIManager.serverRootURL = new Uri(BaseWebAPIManager.serverRootURL, "../no-such-api/");
            var action = await ScratchCardManager.SubscribeScratchCard("12345678901234", Device, false, false);
            Assert.False(action.IsSuccessful);
            Assert.False(string.IsNullOrEmpty(action.Error));
        }

        [Fact]
        public async Task IsUpdateAvailableOfflineAfterAMonthAsksToReset()
        {
            FreshInstall();
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            var previousRoot = BaseWebAPIManager.serverRootURL;
            BaseWebAPIManager.serverRootURL = new Uri("http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port + "/api/");
            closed.Stop();
            try
            {
                AppProfileViewModel.SetProfile(new AppProfileViewModel { GUID = Guid.NewGuid().ToString(), IsDataExist = true, DataDownloadDate = DateTime.Now.AddDays(-40), DataUpdateCheck = DateTime.Now.AddDays(-40) }, false);
                var action = await DataUpdateManager.IsUpdateAvailable(false, false);
                Assert.Equal(RequiredAction.ResetApplication, action.ActionDetail);
                Assert.Contains("40 days", action.Error);
            }
            finally
            {
                BaseWebAPIManager.serverRootURL = previousRoot;
            }
        }

        [Fact]
        public async Task ChangePhoneNumberMovesTheInstallation()
        {
            await using var server = await StartRegistered();
            string guid = AppProfileViewModel.GetProfile().GUID;
            var action = await AuthenManager.ChangePhoneNumber("+254798765432", Device);
            Assert.True(action.IsSuccessful, action.Error);
            Assert.Equal(RequiredAction.ResetApplication, action.ActionDetail);

            var newNumber = await AuthenManager.LogInAsync("+254798765432", Device, false, "test device");
            Assert.Equal(RequiredAction.EnterScratchCard, newNumber.ActionDetail);
            Assert.Equal(guid, AppProfileViewModel.GetProfile().GUID);
            Assert.Equal(RequiredAction.CreateAccount, (await AuthenManager.LogInAsync(Phone, Device, false, "test device")).ActionDetail);
        }
    }
}
