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
                    foreach (var command in new[] { "type phoneNumber 0712345678", "check termsCheck", "click loginBtn",
                        "type firstNameInput Ann", "type lastNameInput Lee", "type emailInput ann@example.com",
                        "click txtProfession", "pick ProfessionList 1", "click btnRegister", "click skipBtn",
                        "pick expandedListView 0", "pick expandedListView 1" })
                        app.Do(command);
                    Assert.Contains("\"Info\"", app.Screen);
                    phone = downloaded[serverData ?? ""] = app.DataFolder;
                }
            }
            var started = new AppDriver(dataFolder: CoreFixture.CopyFolder(phone, "dia-phone-"));
            started.Do("click \"OK\"");
            started.Do("click \"OK\"");
            return started;
        }
    }
}
