using DrugInteractionApp;
using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIModel.JsonDataModel;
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
            UseDatabase(Path.Combine(Path.GetTempPath(), "dia-" + Guid.NewGuid().ToString("N") + ".db"));
            Database.CreateDatabaseSync();
            return Database.FilePath;
        }

        /// <summary>The core of this test process on the database of a phone's data folder, as another program would
        /// open it: no data subset selected, the profile read afresh.</summary>
        public static void UsePhoneDatabase(string dataFolder) => UseDatabase(Path.Combine(dataFolder, "Documents", "DrugInteraction.db"));

        static void UseDatabase(string filePath)
        {
            ConsoleLogger.Output ??= new TestLogger();
            Database.DBPlatform ??= new SQLitePlatformAndroid();
            Database.FilePath = filePath;
            Database.DataSubsetId = 0;
            AppProfile.ResetProfile();
        }

        /// <summary>The server's sample dataset (its data folder beside the build), read as the app reads it.</summary>
        public static JsonDataModel SampleDataset()
        {
            var json = File.ReadAllText(Path.Combine(TestServer.SampleData, "dataset-1.json"));
            return JsonConvert.DeserializeObject<JsonDataModel>(json);
        }

        /// <summary>A copy of a folder with all below it, in a new temporary folder whose name starts with the prefix.</summary>
        public static string CopyFolder(string folder, string prefix)
        {
            var copy = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, Path.GetRelativePath(folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }
    }
}
