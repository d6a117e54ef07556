// Stand-in for Mono.Android's Android.Telephony: TelephonyManager answers from the device settings (device id,
// SIM serial and country); SmsMessage reads back the PDUs the device puts in SMS_RECEIVED broadcasts.
using System.Text.Json;
using AndroidDevice;

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId => Device.Settings.DeviceId;

		public string SimSerialNumber => Device.Settings.SimSerialNumber;

		public string SimCountryIso => Device.Settings.SimCountryIso;
	}

	public class SmsMessage : Java.Lang.Object
	{
		SmsMessage(JsonElement pdu)
		{
			OriginatingAddress = pdu.GetProperty("From").GetString();
			MessageBody = pdu.GetProperty("Body").GetString();
			TimestampMillis = pdu.GetProperty("Time").GetInt64();
		}

		public string OriginatingAddress { get; }

		public string MessageBody { get; }

		public long TimestampMillis { get; }

		/// <summary>The message a PDU of the device holds (this stand-in encodes a PDU as UTF-8 JSON).</summary>
		public static SmsMessage CreateFromPdu(byte[] pdu) => new SmsMessage(JsonDocument.Parse(pdu).RootElement.Clone());

		internal static byte[] Encode(string from, string body, long time) =>
			JsonSerializer.SerializeToUtf8Bytes(new { From = from, Body = body, Time = time });
	}
}
