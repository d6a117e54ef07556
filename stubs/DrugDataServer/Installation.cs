// Stands in for the app's web API server (https://drugdata.example/api/): an installation of the app, the GUID the
// app keeps in its profile.
namespace DrugDataServer
{
	/// <summary>
	/// The app on one device for one phone number. IsVerified is set by installation/enable and cleared by
	/// installation/disable; DatasetId is the dataset it last took a download token for (0: none yet).
	/// </summary>
	public class Installation
	{
		public Guid Guid { get; set; }

		public string PhoneNumber { get; set; }

		public string DeviceId { get; set; }

		public string DeviceInfo { get; set; }

		public bool IsVerified { get; set; }

		public int DatasetId { get; set; }

		public DateTime Created { get; set; }
	}
}
