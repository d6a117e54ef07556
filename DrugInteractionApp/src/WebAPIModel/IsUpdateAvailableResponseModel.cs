/*
 * Update-check reply: flags for update availability, installation validity, required verification
 * and SIM change, a non-nullable ExpiryDate, plus IsValid and Error.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class IsUpdateAvailableResponseModel:BaseResponseModel
    {
        public bool IsUpdateAvailable { get; set; }

        public bool IsInstallationValid { get; set; }

        public bool IsInstallationVerificationRequired { get; set; }

        public bool IsSIMChanged { get; set; }

        public DateTime ExpiryDate { get; set; }
    }
}
