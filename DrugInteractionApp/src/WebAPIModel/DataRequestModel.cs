/*
 * Request data naming a dataset by DatasetID, with installation Guid, device id, app id and
 * version.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
   public class DataRequestModel
    {
        public Guid GUID { get; set; }

        public int DatasetID { get; set; }

        public string DeviceId { get; set; }

        public int AppId { get; set; }

        public int AppVersion { get; set; }
    }
}
