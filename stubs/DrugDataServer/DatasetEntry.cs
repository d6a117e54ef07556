// Stands in for the app's web API server (https://drugdata.example/api/): one row of data/datasets.json.
namespace DrugDataServer
{
	/// <summary>
	/// File names the dataset's JSON (the app's JsonDataModel with its one-letter keys) in the data folder.
	/// </summary>
	public class DatasetEntry
	{
		public int DatasetId { get; set; }

		public string DatasetName { get; set; }

		public bool IsFree { get; set; }

		public string File { get; set; }
	}
}
