/*
 * Scratch card data: application id, device identifier, installation Guid, card number text and a
 * changed-SIM flag.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class ScratchCardRequestModel
    {
        public int ApplicationId { get; set; }

        public string DeviceIdentifier { get; set; }

        public Guid InstallationGuid { get; set; }

        public string CardNumber { get; set; }

        public bool IsSIMChanged { get; set; }
    }
}
