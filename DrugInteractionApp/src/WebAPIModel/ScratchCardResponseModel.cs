/*
 * Adds a verification-required flag and an expiry DateTime to IsValid and Error.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class ScratchCardResponseModel:BaseResponseModel
    {
        public bool IsInstallationVerificationRequired { get; set; }

        public DateTime ExpiryDate { get; set; }
    }
}
