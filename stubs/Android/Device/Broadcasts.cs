// Part of the Android stand-in's device runtime: Android's broadcast delivery (receivers registered in code or
// declared by [BroadcastReceiver]/[IntentFilter] as the manifest would) and the phone's incoming SMS, which arrive
// as files in the SMS inbox folder (or from the host) and go out as ordered SMS_RECEIVED broadcasts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;

namespace AndroidDevice
{
	public static partial class Device
	{
		internal const string SmsReceivedAction = "android.provider.Telephony.SMS_RECEIVED";

		internal sealed class Registration
		{
			internal Context Context;
			internal BroadcastReceiver Receiver;
			internal Type Declared;
			internal IntentFilter Filter;
		}

		internal static readonly List<Registration> Receivers = new List<Registration>();
		static readonly object smsLock = new object();
		static Timer smsTimer;

		static void RegisterManifestReceivers()
		{
			foreach (var type in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract))
			{
				var declared = type.GetCustomAttribute<BroadcastReceiverAttribute>();
				var filter = type.GetCustomAttribute<IntentFilterAttribute>();
				if (declared != null && declared.Enabled && filter != null)
					Receivers.Add(new Registration { Declared = type, Filter = new IntentFilter(filter.Actions, filter.Priority) });
			}
		}

		internal static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (Receivers)
				Receivers.Add(new Registration { Context = context, Receiver = receiver, Filter = filter });
		}

		internal static void Unregister(BroadcastReceiver receiver)
		{
			lock (Receivers)
				if (Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
		}

		/// <summary>Delivers an intent on the main thread to each receiver whose filter has its action, by priority.</summary>
		internal static void Broadcast(Intent intent, bool ordered)
		{
			Ui.Enqueue(() =>
			{
				List<Registration> targets;
				lock (Receivers)
					targets = Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).OrderByDescending(r => r.Filter.Priority).ToList();
				foreach (var target in targets)
				{
					var receiver = target.Receiver ?? (BroadcastReceiver)Activator.CreateInstance(target.Declared, true);
					receiver.Ordered = ordered;
					receiver.Aborted = false;
					receiver.OnReceive(target.Context ?? Application.Context, intent);
					receiver.Ordered = false;
					if (receiver.Aborted)
						break;
				}
			});
		}

		/// <summary>An SMS reaches the phone: SMS_RECEIVED with the message in "pdus", as Android's telephony sends it.</summary>
		public static void ReceiveSms(string from, string body)
		{
			var pdu = Android.Telephony.SmsMessage.Encode(from, body, DateTimeOffset.Now.ToUnixTimeMilliseconds());
			var intent = new Intent(SmsReceivedAction);
			intent.Put("pdus", new Java.Lang.Object[] { Java.Lang.Object.From(pdu) });
			intent.Put("format", "3gpp");
			Log("I", "Telephony", "SMS from " + from);
			Broadcast(intent, true);
		}

		static string SmsPattern => (Settings.PhoneNumber ?? "").TrimStart('+') + "_*.json";

		static bool SmsPending() => Settings.SmsInbox != null && Directory.Exists(Settings.SmsInbox) && Directory.GetFiles(Settings.SmsInbox, SmsPattern).Length > 0;

		static void StartSmsWatch()
		{
			if (Settings.SmsInbox != null)
				smsTimer = new Timer(_ => DeliverInbox(), null, 200, 200);
		}

		static void StopSmsWatch()
		{
			smsTimer?.Dispose();
			smsTimer = null;
		}

		/// <summary>Each file &lt;own number without +&gt;_&lt;guid&gt;.json {"From","To","Body"} is delivered once, then removed.</summary>
		static void DeliverInbox()
		{
			if (!Monitor.TryEnter(smsLock))
				return;
			try
			{
				if (Ui == null || !Directory.Exists(Settings.SmsInbox))
					return;
				foreach (var file in Directory.GetFiles(Settings.SmsInbox, SmsPattern).OrderBy(File.GetLastWriteTimeUtc))
				{
					JsonElement message;
					try
					{
						using (var stream = File.OpenRead(file))
							message = JsonDocument.Parse(stream).RootElement.Clone();
					}
					catch (Exception e) when (e is IOException || e is JsonException)
					{
						continue;
					}
					ReceiveSms(message.GetProperty("From").GetString(), message.GetProperty("Body").GetString());
					File.Delete(file);
				}
			}
			finally
			{
				Monitor.Exit(smsLock);
			}
		}
	}
}
