// Stands in for the SMS gateway of the app's web API server (https://drugdata.example/api/): each SMS it sends is
// written as a file into the outbox folder, which the device stand-in watches and delivers to the phone it names.
using Newtonsoft.Json;

namespace DrugDataServer
{
	/// <summary>
	/// One file a message: "&lt;To without '+'&gt;_&lt;guid&gt;.json" holding {"From":"+...","To":"+...","Body":"..."}. It is
	/// written under another name first and then renamed, so a watcher never reads half a file.
	/// </summary>
	public class SmsOutbox
	{
		private readonly string folder;

		public SmsOutbox(string folder)
		{
			this.folder = folder;
		}

		public void Send(string from, string to, string body)
		{
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, string.Format("{0}_{1}.json", to.TrimStart('+'), Guid.NewGuid()));
			File.WriteAllText(file + ".part", JsonConvert.SerializeObject(new { From = from, To = to, Body = body }));
			File.Move(file + ".part", file);
			Console.WriteLine("SMS from {0} to {1} written to {2}", from, to, file);
		}
	}
}
