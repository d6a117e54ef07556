/*
 * Three request codes: phone number change, dialing code, and phone number verification.
 */
namespace DrugInteractionApp
{
    public enum CynoToRequestCode
    {
        ChangePhoneNumber,
        DialingCode,
        PhoneNumVerify,
    }

}
