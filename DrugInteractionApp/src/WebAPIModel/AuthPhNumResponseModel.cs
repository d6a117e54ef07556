/*
 * Adds four verification flags and a Guid value to the inherited IsValid and Error.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class AuthPhNumResponseModel:BaseResponseModel
    {
        public bool IsNumberExist { get; set; }

        public bool IsInfoVerified { get; set; }

        public bool IsScratchCardValid { get; set; }

        public bool IsInstallationVerificationRequired { get; set; }

        public Guid GUID { get; set; }
    }
}
