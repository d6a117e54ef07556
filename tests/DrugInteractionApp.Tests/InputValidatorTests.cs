/*
 * Checks InputValidator's two checks: an awaited check of a phone number typed for a selected
 * country, which returns success, a reason and the normalised number, and a scratch card number,
 * checked at once. Kenya, with dialing code 254, is the country every phone case uses.
 */
using PhoneNumberUtility;

namespace DrugInteractionApp.Tests
{
    public class InputValidatorTests
    {
        static readonly CountryModel Kenya = new CountryModel { Name = "Kenya", ISOCode = "KE", DialingCode = 254 };

        [Fact]
        public async Task PhoneNumberFormat()
        {
            var validator = new InputValidator();

            // The spaces around and inside " 0712 345678 " are dropped and the leading 0 gives way
            // to +254, so the result is +254712345678.
            var valid = await validator.ValidatePhoneNumberFormat(" 0712 345678 ", Kenya);
            Assert.True(valid.IsSuccessful, valid.Reason);
            Assert.Equal("+254712345678", valid.PhoneNumber);

            var empty = await validator.ValidatePhoneNumberFormat("", Kenya);
            // Comparing a tuple checks the flag and the exact reason in one assertion.
            Assert.Equal((false, "Please enter your phone number."), (empty.IsSuccessful, empty.Reason));

            var noCountry = await validator.ValidatePhoneNumberFormat("0712345678", null);
            Assert.Equal((false, "Please select your country."), (noCountry.IsSuccessful, noCountry.Reason));
        }

        [Fact]
        public async Task ANumberOfAnotherCountryOrNoNumberAtAllIsRefusedWithItsReason()
        {
            var validator = new InputValidator();

            // A number that already carries another dialing code, +233, is refused for Kenya
            // rather than rewritten.
            var otherCountry = await validator.ValidatePhoneNumberFormat("+233241234567", Kenya);
            Assert.False(otherCountry.IsSuccessful);
            Assert.False(string.IsNullOrEmpty(otherCountry.Reason));

            var notANumber = await validator.ValidatePhoneNumberFormat("call me", Kenya);
            Assert.False(notANumber.IsSuccessful);
            // The two refusals must give different reasons.
            Assert.NotEqual(otherCountry.Reason, notANumber.Reason);
        }

        [Fact]
        public void ScratchCardFormat()
        {
            var validator = new InputValidator();

            // Exactly 14 digits pass; 13 digits, or 14 characters with a letter, fail, and the
            // reason names the 14 digits.
            Assert.True(validator.ValidateScratchCardNumber("12345678901234").IsSuccessful);
            Assert.False(validator.ValidateScratchCardNumber("1234567890123").IsSuccessful);
            var letter = validator.ValidateScratchCardNumber("1234567890123A");
            Assert.False(letter.IsSuccessful);
            Assert.Contains("14 Digits", letter.Reason);
        }
    }
}
