/*
 * Plain request data: application id and version, AuthenId, device id and description text, and a
 * changed-SIM flag.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class AuthPhNumRequestModel
    {
        public int ApplicationId { get; set; }

        public string AuthenId { get; set; }

        public string DeviceId { get; set; }

        public bool IsSIMChanged { get; set; }

        public int AppVersion { get; set; }

        public string DeviceInfo { get; set; }
    }
}
