namespace PhoneNumberUtility
{
	/// <summary>
	/// A country a phone number can belong to: its name, ISO 3166 code and dialling code.
	/// </summary>
	public class CountryModel
	{
		public string Name { get; set; }
		public string ISOCode { get; set; }
		public int DialingCode { get; set; }

		public override string ToString()
		{
			return string.Format("{0} (+{1})", Name, DialingCode);
		}
	}
}
