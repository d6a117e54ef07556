/*
 * Validates user input and carries the results. FuncResult holds a success flag and a reason, and
 * derived results add fields such as the checked phone number. InputValidator rejects a missing
 * country or a blank phone number before trimming the number. It then runs the phone library's
 * country check on a background task and copies that result's error, validity and number. Scratch
 * card numbers must be exactly fourteen digits.
 */
using System;

using System.Net.NetworkInformation;

using System.Threading.Tasks;
using PhoneNumberUtility.Helpers;
using PhoneNumberUtility;

namespace DrugInteractionApp
{
	public class Helpers
	{
	}

	public class PhoneValidationResult : FuncResult
	{
		public string PhoneNumber{ get; set;}
	}

	public class FuncResult
	{
		public bool IsSuccessful {get;set;}
		public string Reason { get; set; }

		/// <summary>
		/// Clears Reason, so a success never carries an earlier failure text.
		/// </summary>
		public void Success()
		{
			IsSuccessful = true;
			Reason = null;
		}
		public void Failure(string reason)
		{
			IsSuccessful = false;
			Reason = reason;
		}
	}

	public class SmsStatusResult:FuncResult
	{
		public bool IsSmsSent {get; set;}
	}


	public class InputValidator
	{
		/// <summary>
		/// The country and blank checks return early without calling the library. Otherwise the
		/// outcome, including the returned number, comes from ValidateForCountry with the country's
		/// ISO code.
		/// </summary>
		public async Task<PhoneValidationResult> ValidatePhoneNumberFormat(string phoneNumber, CountryModel selectedCountry)
		{
			PhoneValidationResult res = new PhoneValidationResult();

			if (selectedCountry == null)
			{
				res.Failure("Please select your country.");
				return res;
			}

			if (string.IsNullOrWhiteSpace (phoneNumber))
			{
				res.Failure("Please enter your phone number.");
				return res;
			}

			phoneNumber = phoneNumber.Trim ();

			PhoneNumberMgr phMgr = new PhoneNumberMgr(null);
			PhoneNumberValidationResult result = await Task.Run(() => 
			{
				return phMgr.ValidateForCountry(phoneNumber, selectedCountry.ISOCode);
			});

			res.Reason = result.Error;
			res.IsSuccessful = result.IsValid;
			res.PhoneNumber = result.PhoneNumber;
			return res;
		}



		/// <summary>
		/// Starts as success and fails on null, on any length other than 14, or on any non-digit.
		/// For example, a 14-character value with one letter fails, while 13 digits fail on length.
		/// </summary>
		public FuncResult ValidateScratchCardNumber(string scratchCardNumber)
		{
			FuncResult result = new FuncResult ();
			result.Success ();

			if (scratchCardNumber != null && scratchCardNumber.Length == 14)
			{
				string num = scratchCardNumber;
				for(int i = 0; i < num.Length; i++)
				{
					if(!char.IsDigit(num[i]))
					{
						result.Failure ("Invalid format\nScratch Card Number must be 14 Digits (0-9) long.");
					}
				}
			}
			else
			{
				result.Failure ("Invalid format\nScratch Card Number must be 14 Digits (0-9) long.");
			}

			return result;
		}

		private bool AreAllNumbers (string number, int offset)
		{
			bool check = true;
			for (int i = offset; i < number.Length; i++) 
			{
				if(!Char.IsNumber(number[i]))
				{
					check = false;
					break;
				}
			}

			return check;
		}
	}
}
