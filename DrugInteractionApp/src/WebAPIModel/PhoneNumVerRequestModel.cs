/*
 * A phone number and a country code as two plain strings.
 */
namespace DrugInteractionApp.WebAPIModel
{
    public class PhoneNumVerRequestModel
    {
        public string PhoneNumber { get; set; }

        public string CountryCode { get; set; }
    }
}
