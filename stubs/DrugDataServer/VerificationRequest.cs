// Stands in for the app's web API server (https://drugdata.example/api/): a phone-number verification code sent by
// SMS, and the outcome the app reports through verification/isVerified.
namespace DrugDataServer
{
	/// <summary>
	/// IsVerified stays null until the app reports the outcome.
	/// </summary>
	public class VerificationRequest
	{
		public int RequestId { get; set; }

		public string PhoneNumber { get; set; }

		public string CountryCode { get; set; }

		public int Code { get; set; }

		public string From { get; set; }

		public DateTime Requested { get; set; }

		public bool? IsVerified { get; set; }
	}
}
