// Stands in for the app's web API server (https://drugdata.example/api/): reads its data folder (datasets.json, the
// dataset files, ads/) on every request, so a changed file is served without a restart.
using System.IO.Compression;
using System.Text;
using DrugInteractionApp.WebAPIModel.JsonDataModel;
using Newtonsoft.Json;

namespace DrugDataServer
{
	public class DataFolder
	{
		private readonly string folder;

		public DataFolder(string folder)
		{
			this.folder = folder;
		}

		public List<DatasetEntry> FreeDatasets
		{
			get
			{
				string text = File.ReadAllText(Path.Combine(folder, "datasets.json"));
				return JsonConvert.DeserializeObject<List<DatasetEntry>>(text).Where(x => x.IsFree).ToList();
			}
		}

		/// <summary>
		/// Null when the id names no free dataset (a paid one, or none).
		/// </summary>
		public DatasetEntry FindFree(int datasetId)
		{
			return FreeDatasets.FirstOrDefault(x => x.DatasetId == datasetId);
		}

		public JsonDataModel Read(DatasetEntry dataset)
		{
			return JsonConvert.DeserializeObject<JsonDataModel>(File.ReadAllText(Path.Combine(folder, dataset.File)));
		}

		/// <summary>
		/// The latest DateLastUpdated or DateModified of the dataset's subsets, in UTC.
		/// </summary>
		public DateTime DateOf(DatasetEntry dataset)
		{
			return Read(dataset).DataSubsets.SelectMany(x => new[] { x.e, x.j })
				.Select(ToUtc).DefaultIfEmpty(DateTime.MinValue).Max();
		}

		/// <summary>
		/// A date with no zone is taken to be in UTC already.
		/// </summary>
		public static DateTime ToUtc(DateTime date)
		{
			return date.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date.ToUniversalTime();
		}

		/// <summary>
		/// The dataset as DataDownloadManager.ProcessDownloadedData reads it: gzip of its JSON in UTF-16LE.
		/// </summary>
		public byte[] Compressed(DatasetEntry dataset)
		{
			byte[] json = Encoding.Unicode.GetBytes(File.ReadAllText(Path.Combine(folder, dataset.File)));
			using (MemoryStream memory = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(memory, CompressionLevel.Optimal, true))
				{
					gzip.Write(json, 0, json.Length);
				}
				return memory.ToArray();
			}
		}

		/// <summary>
		/// A zip of the files in ads/ that the datasets' AdBrands name, each once; names with no file are left out.
		/// </summary>
		public byte[] AdsZip(IEnumerable<DatasetEntry> datasets)
		{
			IEnumerable<string> names = datasets.SelectMany(x => Read(x).AdBrands).Select(x => x.b)
				.Where(x => !string.IsNullOrEmpty(x)).Distinct();
			using (MemoryStream memory = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
				{
					foreach (string name in names)
					{
						string file = Path.Combine(folder, "ads", Path.GetFileName(name));
						if (File.Exists(file))
						{
							zip.CreateEntryFromFile(file, Path.GetFileName(name));
						}
					}
				}
				return memory.ToArray();
			}
		}
	}
}
