// Stand-in for the Android host: the phone's system part. Starts the app's launcher activity on the device
// stand-in (stubs/Android, namespace AndroidDevice) with the device settings given on the command line, then runs
// one command a line from stdin and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using AndroidDevice;
using DrugInteractionApp.WebAPIManager;

namespace AndroidHost
{
	public static class Program
	{
		const string Usage = @"usage: AndroidHost --api URL --data FOLDER [--phone +NUMBER] [--device-id ID] [--sim-serial SERIAL]
                   [--sim-country ISO] [--sms-inbox FOLDER] [--logcat FILE|-] [--idle-timeout SECONDS]
commands (one a line): screen | click T | longclick T | type T text | done T | pick T N|""text"" | check T
                       | scroll T | back | sms FROM text | wait SECONDS | quit
T is an id name of Resource.Id or a ""quoted text"" shown on screen, with [N] for the N-th match.";

		public static int Main(string[] args)
		{
			var options = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (!args[i].StartsWith("--", StringComparison.Ordinal) || i + 1 >= args.Length)
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
				options[args[i].Substring(2)] = args[++i];
			}
			if (!options.ContainsKey("api") || !options.ContainsKey("data"))
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			var api = options["api"];
			BaseWebAPIManager.serverRootURL = new Uri(api.EndsWith("/", StringComparison.Ordinal) ? api : api + "/");
			var settings = new DeviceSettings { DataFolder = options["data"] };
			if (options.TryGetValue("phone", out var phone))
				settings.PhoneNumber = phone;
			if (options.TryGetValue("device-id", out var deviceId))
				settings.DeviceId = deviceId;
			if (options.TryGetValue("sim-serial", out var serial))
				settings.SimSerialNumber = serial;
			if (options.TryGetValue("sim-country", out var country))
				settings.SimCountryIso = country.ToLowerInvariant();
			if (options.TryGetValue("sms-inbox", out var inbox))
				settings.SmsInbox = Path.GetFullPath(inbox);
			if (options.TryGetValue("logcat", out var logcat))
				settings.Log = logcat == "-" ? Console.Error : TextWriter.Synchronized(new StreamWriter(logcat, true) { AutoFlush = true });
			if (options.TryGetValue("idle-timeout", out var timeout))
				settings.IdleTimeout = TimeSpan.FromSeconds(double.Parse(timeout, CultureInfo.InvariantCulture));

			Device.Start(settings, Assembly.Load("DrugInteractionAppDroid"));
			Console.Write(Device.Command("screen"));
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (Console.IsInputRedirected)
					Console.WriteLine("> " + line);
				Console.Write(Device.Command(line));
			}
			Device.Stop();
			return 0;
		}
	}
}
