/*
 * Adds an installation Guid and a verification-required flag to IsValid and Error.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class CreateAccountResponseModel : BaseResponseModel
    {

        public Guid installationGuid { get; set; }
               
        public bool IsInstallationVerificationRequired { get; set; }
    }
}
