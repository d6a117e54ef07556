namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The app on its main screen after a free download: a phone folder goes once through the app's own first start
    /// (new number, register, Skip, Kenya, download and import) against a test server, and each start runs on a copy
    /// of it, as a second start of the app finds it.
    /// </summary>
    public static class MainScreen
    {
        private static readonly Dictionary<string, string> downloaded = new Dictionary<string, string>();

        /// <summary>The main screen with its start-up message and free-data notice dismissed.</summary>
        /// <param name="serverData">The server's data folder; by default its sample data.</param>
        public static async Task<AppDriver> StartAsync(string serverData = null)
        {
            if (!downloaded.TryGetValue(serverData ?? "", out string phone))
            {
                await using (var server = await TestServer.StartAsync(serverData))
                using (var app = new AppDriver())
                {
                    FirstStart(app);
                    phone = downloaded[serverData ?? ""] = app.DataFolder;
                }
            }
            return OnMainScreen(new AppDriver(dataFolder: CoreFixture.CopyFolder(phone, "dia-phone-")));
        }

        /// <summary>
        /// The app's own first start on a new phone: a new number logs in, registers, skips the scratch card and picks
        /// Kenya; the download leads to the main screen and its start-up message.
        /// </summary>
        public static AppDriver FirstStart(AppDriver app)
        {
            foreach (var command in new[] { "type phoneNumber 0712345678", "check termsCheck", "click loginBtn",
                "type firstNameInput Ann", "type lastNameInput Lee", "type emailInput ann@example.com",
                "click txtProfession", "pick ProfessionList 1", "click btnRegister", "click skipBtn",
                "pick expandedListView 0", "pick expandedListView 1" })
                app.Do(command);
            Assert.Contains("\"Info\"", app.Screen);
            return app;
        }

        /// <summary>Closes the start-up message and the free-data notice of a (re)started main screen.</summary>
        public static AppDriver OnMainScreen(AppDriver app)
        {
            app.Do("click \"OK\"");
            app.Do("click \"OK\"");
            Assert.Contains("TextView pictxtheading", app.Screen);
            return app;
        }

        /// <summary>Starts the app again on the data folder of one that is stopped.</summary>
        public static AppDriver Restart(AppDriver app, TestServer server = null, string simSerial = null)
        {
            app.Dispose();
            return new AppDriver(smsInbox: server?.SmsOutbox, dataFolder: app.DataFolder, simSerial: simSerial);
        }

        /// <summary>Types into the search bar and picks the first suggestion.</summary>
        public static string Open(AppDriver app, string typed)
        {
            app.Do("type actvSearchBar \"" + typed + "\"");
            return app.Do("pick actvSearchBar 0");
        }
    }
}
