// Part of the Android stand-in's device runtime: the phone itself. Holds the device settings (storage folder, phone
// number, device id, SIM), starts the app's launcher activity, tells when the app is idle and keeps what the screen
// reports besides views (toasts, opened addresses, analytics events, crashes).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;

namespace AndroidDevice
{
	/// <summary>What the device is: its storage and its SIM. Defaults fit a phone with no SIM number set.</summary>
	public sealed class DeviceSettings
	{
		/// <summary>Device storage: Documents (the files dir, Environment.SpecialFolder.Personal), Downloads, shared_prefs.</summary>
		public string DataFolder { get; set; }

		/// <summary>The SIM's own number, e.g. +971501234567: the SMS inbox's files for this phone are named by it.</summary>
		public string PhoneNumber { get; set; } = "";

		/// <summary>ANDROID_ID and TelephonyManager.DeviceId.</summary>
		public string DeviceId { get; set; } = "0000000000000001";

		/// <summary>SIM serial number; empty means no SIM.</summary>
		public string SimSerialNumber { get; set; } = "89000000000000000001";

		/// <summary>SIM country, ISO 3166 two letters, lower case as Android gives it.</summary>
		public string SimCountryIso { get; set; } = "ae";

		/// <summary>Folder where SMS to this phone arrive as &lt;number without +&gt;_&lt;guid&gt;.json; null: none.</summary>
		public string SmsInbox { get; set; }

		/// <summary>Where Android's log goes; null: logcat.txt in the data folder.</summary>
		public TextWriter Log { get; set; }

		/// <summary>The longest wait for the app to become idle after a command.</summary>
		public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(60);
	}

	/// <summary>The device the app runs on: one app, one main thread, one screen.</summary>
	public static partial class Device
	{
		static readonly object notesLock = new object();
		static readonly List<string> notes = new List<string>();
		static string savedHome;
		static readonly ConcurrentDictionary<object, bool> httpInFlight = new ConcurrentDictionary<object, bool>();
		static int runningDownloads;
		static volatile bool layoutRequested;

		public static DeviceSettings Settings { get; private set; }

		public static UiThread Ui { get; private set; }

		public static Assembly App { get; private set; }

		internal static ResourceTable Resources { get; private set; }

		internal static TextWriter LogWriter { get; private set; }

		/// <summary>Unhandled exceptions of the app (Android would show "has stopped").</summary>
		public static List<Exception> Crashes { get; } = new List<Exception>();

		/// <summary>Starts the app's launcher activity ([Activity(MainLauncher = true)]) on a fresh main thread.</summary>
		public static void Start(DeviceSettings settings, Assembly app)
		{
			if (Ui != null)
				Stop();
			Settings = settings;
			App = app;
			var data = Path.GetFullPath(settings.DataFolder);
			Directory.CreateDirectory(Path.Combine(data, "Documents"));
			Directory.CreateDirectory(Path.Combine(data, "Downloads"));
			savedHome = System.Environment.GetEnvironmentVariable("HOME");
			// Environment.SpecialFolder.Personal is $HOME/Documents on this host, as the app's files dir is on Android.
			System.Environment.SetEnvironmentVariable("HOME", data);
			LogWriter = settings.Log ?? TextWriter.Synchronized(new StreamWriter(Path.Combine(data, "logcat.txt"), true) { AutoFlush = true });
			LayoutBuilder.Reset();
			Resources = new ResourceTable(app, Path.Combine(Path.GetDirectoryName(app.Location), "Resources"));
			Crashes.Clear();
			lock (notesLock)
				notes.Clear();
			httpInFlight.Clear();
			runningDownloads = 0;
			HttpWatch.Start();
			Ui = new UiThread();
			Ui.Invoke(() =>
			{
				Application.Context = new Application();
				RegisterManifestReceivers();
			});
			StartSmsWatch();
			Ui.Enqueue(() => Application.Context.StartActivity(new Android.Content.Intent(Application.Context, Launcher)));
		}

		/// <summary>The app's launcher activity: the one marked [Activity(MainLauncher = true)].</summary>
		internal static Type Launcher => App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

		/// <summary>Ends the app: destroys its activities, stops the main thread and gives HOME back.</summary>
		public static void Stop()
		{
			if (Ui == null)
				return;
			StopSmsWatch();
			try
			{
				Ui.Invoke(() =>
				{
					foreach (var activity in Stack.AsEnumerable().Reverse().ToList())
						Destroy(activity);
				}, TimeSpan.FromSeconds(5));
			}
			catch (Exception e)
			{
				Crash(e);
			}
			Ui.Stop();
			Ui = null;
			Stack.Clear();
			Dialogs.Clear();
			Receivers.Clear();
			AtHome = false;
			var log = LogWriter;
			LogWriter = null;
			if (Settings.Log == null)
				log.Dispose();
			System.Environment.SetEnvironmentVariable("HOME", savedHome);
		}

		/// <summary>True when no handler runs, nothing is queued, no download, request or SMS delivery is under way.</summary>
		static bool Busy => !Ui.Quiet || Volatile.Read(ref runningDownloads) > 0 || !httpInFlight.IsEmpty || SmsPending();

		/// <summary>Waits until the app has been idle for a moment; false when the timeout came first.</summary>
		public static bool WaitIdle(TimeSpan? timeout = null)
		{
			var watch = Stopwatch.StartNew();
			var limit = timeout ?? Settings.IdleTimeout;
			while (watch.Elapsed < limit)
			{
				if (!Busy)
				{
					var posts = Ui.Posts;
					Thread.Sleep(150);
					if (!Busy && Ui.Posts == posts)
						return true;
				}
				else
					Thread.Sleep(10);
			}
			return false;
		}

		internal static void DownloadStarted() => Interlocked.Increment(ref runningDownloads);

		internal static void DownloadEnded() => Interlocked.Decrement(ref runningDownloads);

		/// <summary>A line the next screen shows once (toast, opened address, analytics event).</summary>
		internal static void Note(string line)
		{
			lock (notesLock)
				notes.Add(line);
		}

		internal static List<string> TakeNotes()
		{
			lock (notesLock)
			{
				var taken = notes.ToList();
				notes.Clear();
				return taken;
			}
		}

		/// <summary>An exception no code of the app caught: Android would end the app; here it is shown and kept.</summary>
		internal static void Crash(Exception e)
		{
			lock (Crashes)
				Crashes.Add(e);
			Note("crash: " + e.GetType().FullName + ": " + e.Message);
			Log("E", "AndroidRuntime", "FATAL EXCEPTION: main\n" + e);
		}

		/// <summary>A line of Android's log; with the device stopped, the line goes nowhere.</summary>
		internal static void Log(string level, string tag, string message)
		{
			try
			{
				LogWriter?.WriteLine(DateTime.Now.ToString("MM-dd HH:mm:ss.fff") + " " + level + "/" + tag + ": " + message);
			}
			catch (ObjectDisposedException)
			{
			}
		}

		internal static void RequestLayout() => layoutRequested = true;

		/// <summary>What a frame does once the message that asked for it ends: view pagers fill their pages, global layout listeners run.</summary>
		internal static void LayoutPass()
		{
			for (int pass = 0; layoutRequested && pass < 5; pass++)
			{
				layoutRequested = false;
				var top = Top;
				if (top?.Content == null)
					return;
				top.Content.PerformLayout();
				foreach (var dialog in Dialogs.ToList())
					dialog.Root?.PerformLayout();
				top.Content.ViewTreeObserver.DispatchGlobalLayout();
			}
		}

		/// <summary>Counts the app's HTTP requests in flight, so the wait for idle covers the server's answer.</summary>
		sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			static HttpWatch instance;

			internal static void Start()
			{
				if (instance == null)
				{
					instance = new HttpWatch();
					DiagnosticListener.AllListeners.Subscribe(instance);
				}
			}

			public void OnNext(DiagnosticListener listener)
			{
				if (listener.Name == "HttpHandlerDiagnosticListener")
					listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
			}

			public void OnNext(KeyValuePair<string, object> e)
			{
				var id = e.Value?.GetType().GetProperty("LoggingRequestId")?.GetValue(e.Value);
				if (id == null)
					return;
				if (e.Key == "System.Net.Http.Request")
					httpInFlight[id] = true;
				else
					httpInFlight.TryRemove(id, out _);
			}

			public void OnCompleted() { }

			public void OnError(Exception error) { }
		}
	}
}
