/*
 * The constructor copies user id, email, product id and device id from AppProfile, so each
 * instance keeps the values current at creation.
 */
namespace DrugInteractionApp.Models
{
    public class DataRequestModel
    {
        public DataRequestModel()
        {
            UserId = DrugInteractionApp.DAL.AppProfile.UserId;
            Email = DrugInteractionApp.DAL.AppProfile.UserEmail;
            ProductId = DrugInteractionApp.DAL.AppProfile.ProductId;
            DeviceId = DrugInteractionApp.DAL.AppProfile.DeviceId;
        }

        public int UserId { get; set; }

        public string Email { get; set; }

        public int ProductId { get; set; }

        public string DeviceId { get; set; }

    }
}
