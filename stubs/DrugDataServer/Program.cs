// Stands in for the app's web API server (the code names https://drugdata.example/api/, which cannot be had):
// starts the replacement with its settings and serves every path the app calls under /api/.
using Microsoft.AspNetCore.Builder;

namespace DrugDataServer
{
	/// <summary>
	/// Settings: --urls (ASP.NET's own), --data (the folder with datasets.json, the dataset files and ads/; default:
	/// data/ beside the server), --state (file or folder where accounts, installations, tokens and code requests are
	/// kept across restarts), --sms-outbox (folder where each SMS the server sends is written).
	/// </summary>
	public static class Program
	{
		public static Task Main(string[] args)
		{
			return Build(args).RunAsync();
		}

		public static WebApplication Build(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			string workFolder = Path.Combine(Path.GetTempPath(), "DrugDataServer");
			string dataFolder = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
			string statePath = builder.Configuration["state"] ?? Path.Combine(workFolder, "state.json");
			string smsOutbox = builder.Configuration["sms-outbox"] ?? Path.Combine(workFolder, "sms-outbox");

			// A folder (existing, or named with a trailing separator) holds state.json.
			if (Directory.Exists(statePath) || statePath.EndsWith(Path.DirectorySeparatorChar) || statePath.EndsWith('/'))
			{
				statePath = Path.Combine(statePath, "state.json");
			}

			WebApplication app = builder.Build();
			ApiEndpoints api = new ApiEndpoints(new DataFolder(dataFolder), ServerState.Load(statePath), new SmsOutbox(smsOutbox));
			api.Map(app.MapGroup("/api"));
			Console.WriteLine("Data: {0}{3}State: {1}{3}SMS outbox: {2}", Path.GetFullPath(dataFolder), Path.GetFullPath(statePath), Path.GetFullPath(smsOutbox), Environment.NewLine);
			return app;
		}
	}
}
