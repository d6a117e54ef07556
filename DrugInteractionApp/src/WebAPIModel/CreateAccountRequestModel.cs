/*
 * Account-creation data: phone, email, profession, first and last names, application id, device id
 * and device info, plus IsValid and Error inherited from BaseResponseModel.
 */
using System;

namespace DrugInteractionApp.WebAPIModel
{
    public class CreateAccountRequestModel : BaseResponseModel
    {
        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string Profession { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int ApplicationId { get; set; }

        public string DeviceId { get; set; }

        public string DeviceInfo { get; set; }
    }
}
