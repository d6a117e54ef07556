/*
 * Update-check data: app id and version, installation Guid, last modification time, a changed-SIM
 * flag, plus inherited IsValid and Error.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class IsUpdateAvailableRequestModel : BaseResponseModel
    {
        public int AppId { get; set; }

        public int AppVersion { get; set; }

        public Guid InstallationGuid { get; set; }

        public DateTime LastDateModified { get; set; }

        public bool IsSIMChanged { get; set; }
    }
}
