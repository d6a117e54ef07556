namespace PhoneNumberUtility
{
	/// <summary>
	/// A valid number comes back in international form (E.164); an invalid one with the reason.
	/// </summary>
	public class PhoneNumberValidationResult
	{
		public bool IsValid { get; set; }
		public string Error { get; set; }
		public string PhoneNumber { get; set; }
	}
}
