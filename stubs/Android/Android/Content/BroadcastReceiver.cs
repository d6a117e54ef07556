// Stand-in for Mono.Android's Android.Content.BroadcastReceiver and [BroadcastReceiver]: receivers get their
// intents from the device runtime (registered in code, or declared by attribute as the manifest would).
using System;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		/// <summary>Set while an ordered broadcast is being delivered to this receiver.</summary>
		internal bool Ordered;

		internal bool Aborted;

		public abstract void OnReceive(Context context, Intent intent);

		/// <summary>abortBroadcast(): receivers of lower priority do not get this ordered broadcast.</summary>
		public void InvokeAbortBroadcast()
		{
			if (!Ordered)
				throw new Java.Lang.RuntimeException("BroadcastReceiver trying to return result during a non-ordered broadcast");
			Aborted = true;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
	}
}
