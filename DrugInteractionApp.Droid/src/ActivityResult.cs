namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Request codes of the screens MainActivity starts for a result; they are the core's CynoToRequestCode values,
    /// so VerifyPhone is 2, the code BaseActivity.VerifyPhoneNumberVC starts the verification screen with.
    /// </summary>
    public enum ActivityResult
    {
        ResetApplication = CynoToRequestCode.ChangePhoneNumber,
        VerifyPhone = CynoToRequestCode.PhoneNumVerify
    }
}
