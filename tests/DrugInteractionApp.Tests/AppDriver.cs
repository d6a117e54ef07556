using AndroidDevice;
using DrugInteractionApp.WebAPIManager;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The app on the device stand-in, in-process, as the host console (stubs/AndroidHost) runs it: its launcher
    /// started on a phone with the given SIM and data folder, console commands in, the screen out. Without a test
    /// server the app's web API root points at a closed loopback port, never at the address the code names.
    /// </summary>
    public sealed class AppDriver : IDisposable
    {
        private readonly Uri previousRoot = BaseWebAPIManager.serverRootURL;

        /// <param name="dataFolder">The device's storage; pass the folder of an earlier driver for a second start.</param>
        /// <param name="simSerial">The SIM's serial number; by default the stand-in's.</param>
        public AppDriver(string phoneNumber = "+254712345678", string deviceId = "device-1", string simCountry = "ke",
            string smsInbox = null, string dataFolder = null, string simSerial = null)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "dia-phone-" + Guid.NewGuid().ToString("N"));
            if (BaseWebAPIManager.serverRootURL.Host == "drugdata.example")
                BaseWebAPIManager.serverRootURL = new Uri("http://127.0.0.1:9/api/");
            // A new app process: the core's caches hold nothing of an earlier start in this test run.
            DAL.AppProfile.ResetProfile();
            DAL.Database.DataSubsetId = 0;
            Droid.DataSubsetViewModel_Droid.AllSubsets = null;
            DrugViewModel.Reset();
            ViewModel.CategoryViewModel.Reset();
            InteractionViewModel.Reset();
            var settings = new DeviceSettings
            {
                DataFolder = DataFolder,
                PhoneNumber = phoneNumber,
                DeviceId = deviceId,
                SimCountryIso = simCountry,
                SmsInbox = smsInbox,
                IdleTimeout = TimeSpan.FromSeconds(30)
            };
            settings.SimSerialNumber = simSerial ?? settings.SimSerialNumber;
            Device.Start(settings, typeof(Droid.SplashActivity).Assembly);
            Screen = Device.Command("screen");
        }

        public string DataFolder { get; }

        /// <summary>The screen after the last command, as the console prints it.</summary>
        public string Screen { get; private set; }

        /// <summary>Runs one console command (click T, type T text, pick T N, back, sms FROM text, ...).</summary>
        public string Do(string command) => Screen = Device.Command(command);

        public void Dispose()
        {
            Device.Stop();
            BaseWebAPIManager.serverRootURL = previousRoot;
        }
    }
}
