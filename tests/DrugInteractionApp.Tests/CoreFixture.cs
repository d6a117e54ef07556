using DrugInteractionApp;
using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIModel.JsonDataModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite.Net.Platform.XamarinAndroid;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrugInteractionApp.Tests
{
    /// <summary>Writes the core's log to the test output.</summary>
    public class TestLogger : ConsoleLogger
    {
        public override void Info(string message, string tag = "CynoTo") { }
        public override void Error(string message, string tag = "CynoTo") => Console.Error.WriteLine(tag + ": " + message);
    }

    /// <summary>A fresh SQLite file with the core's tables and views, as the app's start makes it.</summary>
    public static class CoreFixture
    {
        public static string NewDatabase()
        {
            ConsoleLogger.Output ??= new TestLogger();
            Database.DBPlatform ??= new SQLitePlatformAndroid();
            Database.FilePath = Path.Combine(Path.GetTempPath(), "dia-" + Guid.NewGuid().ToString("N") + ".db");
            Database.DataSubsetId = 0;
            Database.CreateDatabaseSync();
            return Database.FilePath;
        }

        /// <summary>The server's sample dataset (stubs/DrugDataServer/data/dataset-1.json), read as the app reads it.</summary>
        public static JsonDataModel SampleDataset([CallerFilePath] string thisFile = "")
        {
            // The source folder, or the build output where source paths are mapped away; the clone's root is above it.
            var root = Directory.Exists(Path.GetDirectoryName(thisFile)) ? Path.GetDirectoryName(thisFile) : AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "DrugInteractionApp.sln")))
                root = Path.GetDirectoryName(root);
            var json = File.ReadAllText(Path.Combine(root, "stubs", "DrugDataServer", "data", "dataset-1.json"));
            return JsonConvert.DeserializeObject<JsonDataModel>(json);
        }
    }
}
