// Stands in for the app's web API server (https://drugdata.example/api/): a download token, issued by
// download/downloaddataset and ended by download/disabledownloadtoken.
namespace DrugDataServer
{
	/// <summary>
	/// Live while not disabled and not past Expires.
	/// </summary>
	public class IssuedToken
	{
		public string TokenId { get; set; }

		public int DatasetId { get; set; }

		public Guid InstallationGuid { get; set; }

		public string DeviceId { get; set; }

		public DateTime Issued { get; set; }

		public DateTime Expires { get; set; }

		public bool IsDisabled { get; set; }

		public bool IsLive
		{
			get { return !IsDisabled && DateTime.UtcNow < Expires; }
		}
	}
}
