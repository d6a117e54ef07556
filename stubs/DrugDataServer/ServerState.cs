// Stands in for the app's web API server (https://drugdata.example/api/): its store of accounts, installations,
// download tokens and verification-code requests, kept as one plain JSON file so a restart keeps them.
using Newtonsoft.Json;

namespace DrugDataServer
{
	/// <summary>
	/// Everything the server remembers. Callers lock on the instance while they read or change it, then Save.
	/// </summary>
	public class ServerState
	{
		private string path;

		public List<Account> Accounts { get; set; } = new List<Account>();

		public List<Installation> Installations { get; set; } = new List<Installation>();

		public List<IssuedToken> Tokens { get; set; } = new List<IssuedToken>();

		public List<VerificationRequest> VerificationRequests { get; set; } = new List<VerificationRequest>();

		/// <summary>
		/// The file if it exists, else an empty state that the first Save writes there.
		/// </summary>
		public static ServerState Load(string path)
		{
			ServerState state = File.Exists(path) ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path)) : null;
			state = state ?? new ServerState();
			state.path = path;
			return state;
		}

		/// <summary>
		/// Written to a side file first, then moved over the old one, so a crash never leaves half a file.
		/// </summary>
		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			string temporary = path + ".tmp";
			File.WriteAllText(temporary, JsonConvert.SerializeObject(this, Formatting.Indented));
			File.Move(temporary, path, true);
		}

		public Account FindAccount(string phoneNumber)
		{
			return Accounts.FirstOrDefault(x => x.PhoneNumber == phoneNumber);
		}

		public Installation FindInstallation(Guid guid)
		{
			return Installations.FirstOrDefault(x => x.Guid == guid);
		}

		public Installation AddInstallation(string phoneNumber, string deviceId, string deviceInfo, bool isVerified)
		{
			Installation installation = new Installation
			{
				Guid = Guid.NewGuid(),
				PhoneNumber = phoneNumber,
				DeviceId = deviceId,
				DeviceInfo = deviceInfo,
				IsVerified = isVerified,
				Created = DateTime.UtcNow
			};
			Installations.Add(installation);
			return installation;
		}
	}
}
