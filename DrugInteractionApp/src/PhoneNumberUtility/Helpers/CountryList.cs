/*
 * Lists every region libphonenumber supports as a CountryModel with its ISO code, English name and
 * dialing code, sorted by name; GetName falls back to the bare ISO code when .NET's RegionInfo
 * throws ArgumentException for it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PhoneNumbers;

namespace PhoneNumberUtility.Helpers
{
	/// <summary>
	/// The countries that have phone numbers, by name.
	/// </summary>
	public static class CountryList
	{
		public static List<CountryModel> GetCountries()
		{
			PhoneNumberUtil util = PhoneNumberUtil.GetInstance();
			return (from isoCode in util.GetSupportedRegions()
					select new CountryModel
					{
						ISOCode = isoCode,
						Name = GetName(isoCode),
						DialingCode = util.GetCountryCodeForRegion(isoCode)
					}).OrderBy(x => x.Name).ToList();
		}

		private static string GetName(string isoCode)
		{
			try
			{
				return new RegionInfo(isoCode).EnglishName;
			}
			catch (System.ArgumentException)
			{
				return isoCode;
			}
		}
	}
}
