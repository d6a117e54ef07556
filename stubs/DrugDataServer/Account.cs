// Stands in for the app's web API server (https://drugdata.example/api/): an account, made by authen/createaccount.
namespace DrugDataServer
{
	/// <summary>
	/// One a phone number; DeviceId is the device the number registered from.
	/// </summary>
	public class Account
	{
		public string PhoneNumber { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string Email { get; set; }

		public string Profession { get; set; }

		public string DeviceId { get; set; }

		public DateTime Created { get; set; }
	}
}
