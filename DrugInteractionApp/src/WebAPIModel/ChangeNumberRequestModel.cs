using System;

namespace DrugInteractionApp.WebAPIModel
{
    /// <summary>
    /// Changes the phone number of an installation, which is identified by DeviceId, GUID and
    /// AppId.
    /// </summary>
    public class ChangeNumberRequestModel
    {
        /// <summary>
        /// New phone number
        /// </summary>
        public string NewAuthenId { get; set; }

        /// <summary>
        /// Device id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Installation Id
        /// </summary>
        public Guid GUID { get; set; }

        /// <summary>
        /// App Id
        /// </summary>
        public int AppId { get; set; }
    }
}
