using PhoneNumbers;

namespace PhoneNumberUtility
{
	/// <summary>
	/// Checks phone numbers against a country; with no resource provider given, the current one
	/// gives its texts.
	/// </summary>
	public class PhoneNumberMgr
	{
		private readonly ResourceProvider _resources;

		public PhoneNumberMgr(ResourceProvider resources)
		{
			_resources = resources ?? ResourceProvider.Current;
		}

		/// <summary>
		/// A national or international number that belongs to the country given by isoCode.
		/// </summary>
		public PhoneNumberValidationResult ValidateForCountry(string phoneNumber, string isoCode)
		{
			PhoneNumberValidationResult result = new PhoneNumberValidationResult();
			PhoneNumberUtil util = PhoneNumberUtil.GetInstance();
			try
			{
				PhoneNumber number = util.Parse(phoneNumber, isoCode);
				if (util.IsValidNumberForRegion(number, isoCode))
				{
					result.IsValid = true;
					result.PhoneNumber = util.Format(number, PhoneNumberFormat.E164);
				}
				else
				{
					result.Error = GetText("invalid_number_for_country", "This is not a valid phone number of the selected country.");
				}
			}
			catch (NumberParseException)
			{
				result.Error = GetText("invalid_number", "This is not a phone number.");
			}
			return result;
		}

		private string GetText(string name, string defaultText)
		{
			return (_resources == null ? null : _resources.GetString(name)) ?? defaultText;
		}
	}
}
