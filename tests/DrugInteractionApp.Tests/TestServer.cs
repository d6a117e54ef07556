using DrugInteractionApp.WebAPIManager;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The server replacement (stubs/DrugDataServer) on a free loopback port, with its sample data, a fresh state and
    /// SMS outbox in a temporary folder; the core's managers are pointed at it until it is disposed.
    /// </summary>
    public sealed class TestServer : IAsyncDisposable
    {
        private readonly WebApplication app;
        private readonly Uri previousRoot = BaseWebAPIManager.serverRootURL;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dds-" + Guid.NewGuid().ToString("N"));

        public string SmsOutbox => Path.Combine(folder, "outbox");

        /// <summary>The accounts, installations and tokens the server has saved.</summary>
        public DrugDataServer.ServerState State => DrugDataServer.ServerState.Load(Path.Combine(folder, "state.json"));

        /// <summary>The server's sample data folder, copied beside the build.</summary>
        public static string SampleData => Path.Combine(AppContext.BaseDirectory, "data");

        /// <summary>A copy of the server's sample data, to be changed before or while a server runs on it.</summary>
        public static string CopyOfSampleData() => CoreFixture.CopyFolder(SampleData, "dds-data-");

        /// <summary>A copy of the server's sample data whose dataset the change has edited.</summary>
        public static string CopyOfSampleData(Action<JObject> change)
        {
            var folder = CopyOfSampleData();
            ChangeDataset(folder, change);
            return folder;
        }

        /// <summary>Edits the dataset file of a server's data folder in place.</summary>
        public static void ChangeDataset(string folder, Action<JObject> change)
        {
            var path = Path.Combine(folder, "dataset-1.json");
            var dataset = JObject.Parse(File.ReadAllText(path));
            change(dataset);
            File.WriteAllText(path, dataset.ToString());
        }

        private TestServer(string dataFolder)
        {
            app = DrugDataServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning",
                "--state", Path.Combine(folder, "state.json"), "--sms-outbox", SmsOutbox, "--data", dataFolder ?? SampleData });
        }

        /// <param name="dataFolder">The server's --data folder; by default its sample data beside the build.</param>
        public static async Task<TestServer> StartAsync(string dataFolder = null)
        {
            var server = new TestServer(dataFolder);
            await server.app.StartAsync();
            var address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            BaseWebAPIManager.serverRootURL = new Uri(address + "/api/");
            return server;
        }

        public async ValueTask DisposeAsync()
        {
            BaseWebAPIManager.serverRootURL = previousRoot;
            await app.StopAsync();
            await app.DisposeAsync();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
