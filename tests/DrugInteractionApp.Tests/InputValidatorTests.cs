using PhoneNumberUtility;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The input checks' refusals that the login and scratch-card tests do not reach (those type no number, a number
    /// of another country than the one picked, and a card of the wrong length).
    /// </summary>
    public class InputValidatorTests
    {
        static readonly CountryModel Kenya = new CountryModel { Name = "Kenya", ISOCode = "KE", DialingCode = 254 };

        [Fact]
        public async Task APhoneNumberWithoutCountryOrNoNumberAtAllIsRefusedWithItsReason()
        {
            var validator = new InputValidator();

            var noCountry = await validator.ValidatePhoneNumberFormat("0712345678", null);
            Assert.Equal((false, "Please select your country."), (noCountry.IsSuccessful, noCountry.Reason));

            var notANumber = await validator.ValidatePhoneNumberFormat("call me", Kenya);
            Assert.Equal((false, "This is not a phone number."), (notANumber.IsSuccessful, notANumber.Reason));
        }

        [Fact]
        public void AScratchCardNumberOfFourteenWithALetterIsRefused()
        {
            var letter = new InputValidator().ValidateScratchCardNumber("1234567890123A");
            Assert.False(letter.IsSuccessful);
            Assert.Contains("14 Digits", letter.Reason);
        }
    }
}
