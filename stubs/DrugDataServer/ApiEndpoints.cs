// Stands in for the app's web API server (https://drugdata.example/api/): every path the app calls, answered from the
// data folder and the server's state with the core's own request and response models.
using System.Text.RegularExpressions;
using DrugInteractionApp;
using DrugInteractionApp.WebAPIModel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;

namespace DrugDataServer
{
	public class ApiEndpoints
	{
		/// <summary>
		/// The numbers the server sends its SMS from, in international form.
		/// </summary>
		public static readonly string[] DedicatedNumbers = { "+447700900101", "+447700900102" };

		private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(24);
		private static readonly Regex InternationalNumber = new Regex(@"^\+[1-9][0-9]{6,14}$");
		private const string NumberFormError = "The phone number must be in international form: + and up to 15 digits.";

		private readonly DataFolder data;
		private readonly ServerState state;
		private readonly SmsOutbox outbox;

		public ApiEndpoints(DataFolder data, ServerState state, SmsOutbox outbox)
		{
			this.data = data;
			this.state = state;
			this.outbox = outbox;
		}

		public void Map(IEndpointRouteBuilder api)
		{
			Post<AuthPhNumRequestModel>(api, "authen/authenNumber", AuthenNumber);
			Post<CreateAccountRequestModel>(api, "authen/createaccount", CreateAccount);
			api.MapGet("installation/enable/{guid:guid}", (Guid guid) => SetInstallationVerified(guid, true));
			api.MapGet("installation/disable/{guid:guid}", (Guid guid) => SetInstallationVerified(guid, false));
			Post<ChangeNumberRequestModel>(api, "changenumber/mergenumber", MergeNumber);
			Post<PhoneNumVerRequestModel>(api, "verification/requestcode", RequestCode);
			api.MapGet("verification/isVerified/{isVerified:bool}", (bool isVerified) => Json(RecordVerification(isVerified)));
			Post<ScratchCardRequestModel>(api, "scratchcard/validatescratchcard", RefuseScratchCard);
			Post<ScratchCardRequestModel>(api, "scratchcard/subscribedscratchcard", RefuseScratchCard);
			api.MapGet("data/getalldataset/{appId:int}", (int appId) => Json(GetAllDatasets()));
			Post<IsUpdateAvailableRequestModel>(api, "update/isupdateavailable", IsUpdateAvailable);
			Post<DataRequestModel>(api, "download/downloaddataset", IssueToken);
			api.MapGet("download/downloadontoken/{token}", (string token) => DownloadOnToken(token));
			api.MapGet("download/disabledownloadtoken/{token}", (string token) => DisableToken(token));
			api.MapGet("ads/adsDownload/{phone}", (string phone) => AdsDownload(phone));
		}

		#region authen and installation

		/// <summary>
		/// A new number logs in valid with no account; a registered one with IsInfoVerified and the GUID of its
		/// installation on this device (made on first sight). Verification is required when the SIM changed, or when
		/// this device's installation is not verified: one on another device than the number registered from is not,
		/// until installation/enable.
		/// </summary>
		private AuthPhNumResponseModel AuthenNumber(AuthPhNumRequestModel request)
		{
			AuthPhNumResponseModel reply = new AuthPhNumResponseModel();
			reply.Error = CheckNumberAndDevice(request.AuthenId, request.DeviceId);
			if (reply.Error != null)
				return reply;

			reply.IsValid = true;
			reply.IsInstallationVerificationRequired = request.IsSIMChanged;
			lock (state)
			{
				Account account = state.FindAccount(request.AuthenId);
				if (account != null)
				{
					Installation installation = state.Installations.FirstOrDefault(x => x.PhoneNumber == request.AuthenId && x.DeviceId == request.DeviceId)
						?? state.AddInstallation(request.AuthenId, request.DeviceId, request.DeviceInfo, request.DeviceId == account.DeviceId);
					state.Save();
					reply.IsNumberExist = true;
					reply.IsInfoVerified = true;
					reply.GUID = installation.Guid;
					reply.IsInstallationVerificationRequired |= !installation.IsVerified;
				}
			}
			return reply;
		}

		/// <summary>
		/// Stores the account of a new number and a verified installation for the device it registers from.
		/// </summary>
		private CreateAccountResponseModel CreateAccount(CreateAccountRequestModel request)
		{
			CreateAccountResponseModel reply = new CreateAccountResponseModel();
			reply.Error = CheckNumberAndDevice(request.PhoneNumber, request.DeviceId);
			if (reply.Error != null)
				return reply;

			lock (state)
			{
				if (state.FindAccount(request.PhoneNumber) != null)
				{
					reply.Error = "This phone number is already registered. Please log in with it.";
					return reply;
				}
				state.Accounts.Add(new Account
				{
					PhoneNumber = request.PhoneNumber,
					FirstName = request.FirstName,
					LastName = request.LastName,
					Email = request.Email,
					Profession = request.Profession,
					DeviceId = request.DeviceId,
					Created = DateTime.UtcNow
				});
				reply.installationGuid = state.AddInstallation(request.PhoneNumber, request.DeviceId, request.DeviceInfo, true).Guid;
				state.Save();
			}
			reply.IsValid = true;
			return reply;
		}

		private IResult SetInstallationVerified(Guid guid, bool isVerified)
		{
			lock (state)
			{
				Installation installation = state.FindInstallation(guid);
				if (installation == null)
					return Results.NotFound("No installation has this GUID.");
				installation.IsVerified = isVerified;
				state.Save();
			}
			return Json(new VerificationStatusResponseModel { IsValid = true });
		}

		/// <summary>
		/// Moves the installation to the new number; its account moves along when the new number has none.
		/// </summary>
		private ChangeNumberResponseModel MergeNumber(ChangeNumberRequestModel request)
		{
			ChangeNumberResponseModel reply = new ChangeNumberResponseModel();
			if (!IsInternationalNumber(request.NewAuthenId))
			{
				reply.Error = NumberFormError;
				return reply;
			}
			lock (state)
			{
				Installation installation = state.FindInstallation(request.GUID);
				if (installation == null)
				{
					reply.Error = "This installation is not known. Please log in again.";
					return reply;
				}
				if (installation.PhoneNumber == request.NewAuthenId)
				{
					reply.Error = "This installation already has that phone number.";
					return reply;
				}
				Account account = state.FindAccount(installation.PhoneNumber);
				if (account != null && state.FindAccount(request.NewAuthenId) == null)
				{
					account.PhoneNumber = request.NewAuthenId;
				}
				installation.PhoneNumber = request.NewAuthenId;
				state.Save();
			}
			reply.IsValid = true;
			return reply;
		}

		#endregion

		#region phone-number verification

		/// <summary>
		/// Sends a new code by SMS from one of the dedicated numbers to the phone. DedicatedNumbers come in the form
		/// SmsReceiver matches senders in: '+' written as "00".
		/// </summary>
		private PhoneNumVerResponseModel RequestCode(PhoneNumVerRequestModel request)
		{
			PhoneNumVerResponseModel reply = new PhoneNumVerResponseModel();
			if (!IsInternationalNumber(request.PhoneNumber))
			{
				reply.Error = NumberFormError;
				return reply;
			}
			VerificationRequest sent = new VerificationRequest
			{
				PhoneNumber = request.PhoneNumber,
				CountryCode = request.CountryCode,
				Code = Random.Shared.Next(100000, 1000000),
				From = DedicatedNumbers[Random.Shared.Next(DedicatedNumbers.Length)],
				Requested = DateTime.UtcNow
			};
			lock (state)
			{
				sent.RequestId = state.VerificationRequests.Select(x => x.RequestId).DefaultIfEmpty(0).Max() + 1;
				state.VerificationRequests.Add(sent);
				state.Save();
			}
			outbox.Send(sent.From, sent.PhoneNumber, "Your verification code is " + sent.Code);

			reply.IsValid = true;
			reply.RequestId = sent.RequestId;
			reply.Code = sent.Code;
			reply.DedicatedNumbers = DedicatedNumbers.Select(x => "00" + x.Substring(1)).ToList();
			reply.EstimatedTime = 60;
			return reply;
		}

		/// <summary>
		/// The path names no phone, so the outcome goes to the latest code request still waiting for one.
		/// </summary>
		private VerificationStatusResponseModel RecordVerification(bool isVerified)
		{
			VerificationStatusResponseModel reply = new VerificationStatusResponseModel();
			lock (state)
			{
				VerificationRequest waiting = state.VerificationRequests.LastOrDefault(x => x.IsVerified == null);
				if (waiting == null)
				{
					reply.Error = "No verification code was requested.";
					return reply;
				}
				waiting.IsVerified = isVerified;
				state.Save();
			}
			reply.IsValid = true;
			return reply;
		}

		#endregion

		#region scratch card, datasets and updates

		/// <summary>
		/// A licence check: this stand-in sells no subscription, so it refuses every card.
		/// </summary>
		private ScratchCardResponseModel RefuseScratchCard(ScratchCardRequestModel request)
		{
			string card = request.CardNumber ?? "";
			return new ScratchCardResponseModel
			{
				IsValid = false,
				Error = card.Length == 14 && card.All(char.IsDigit)
					? "This scratch card is not valid: no subscription can be bought here. Please skip to use the free data."
					: "A scratch card number has 14 digits."
			};
		}

		private GetAllDataSetResponseModel GetAllDatasets()
		{
			List<DatasetViewModel> datasets = data.FreeDatasets.Select(x => new DatasetViewModel(x.DatasetId, x.DatasetName)
			{
				DataSubsets = data.Read(x).DataSubsets.Where(s => !s.h).Select(s => new DatasetViewModel(s.a, s.c)).ToList()
			}).ToList();
			return new GetAllDataSetResponseModel { IsValid = true, CollectionOfDataSet = datasets };
		}

		/// <summary>
		/// An update when the dataset the installation last took (else any free one) is dated after the client's
		/// LastDateModified; the installation is valid when its GUID is known.
		/// </summary>
		private IsUpdateAvailableResponseModel IsUpdateAvailable(IsUpdateAvailableRequestModel request)
		{
			IsUpdateAvailableResponseModel reply = new IsUpdateAvailableResponseModel { IsValid = true, IsSIMChanged = request.IsSIMChanged };
			Installation installation;
			lock (state)
			{
				installation = state.FindInstallation(request.InstallationGuid);
			}
			if (installation == null)
				return reply;

			DatasetEntry taken = data.FindFree(installation.DatasetId);
			IEnumerable<DatasetEntry> datasets = taken != null ? new[] { taken } : data.FreeDatasets;
			DateTime clientDate = DataFolder.ToUtc(request.LastDateModified);
			reply.IsInstallationValid = true;
			reply.IsInstallationVerificationRequired = request.IsSIMChanged || !installation.IsVerified;
			reply.IsUpdateAvailable = datasets.Any(x => data.DateOf(x) > clientDate);
			return reply;
		}

		#endregion

		#region downloads

		/// <summary>
		/// A token for a free dataset id; dataset 0 asks for the subscribed data, and there is none.
		/// </summary>
		private GetTokenResponseModel IssueToken(DataRequestModel request)
		{
			GetTokenResponseModel reply = new GetTokenResponseModel();
			if (request.DatasetID == 0)
			{
				reply.Error = "There is no subscribed data for this installation. Please pick one of the free datasets.";
				return reply;
			}
			if (data.FindFree(request.DatasetID) == null)
			{
				reply.Error = string.Format("Dataset {0} is not free data.", request.DatasetID);
				return reply;
			}
			IssuedToken token = new IssuedToken
			{
				TokenId = Guid.NewGuid().ToString("N"),
				DatasetId = request.DatasetID,
				InstallationGuid = request.GUID,
				DeviceId = request.DeviceId,
				Issued = DateTime.UtcNow,
				Expires = DateTime.UtcNow + TokenLifetime
			};
			lock (state)
			{
				state.Tokens.Add(token);
				Installation installation = state.FindInstallation(request.GUID);
				if (installation != null)
					installation.DatasetId = request.DatasetID;
				state.Save();
			}
			reply.IsValid = true;
			reply.TokenId = token.TokenId;
			return reply;
		}

		private IResult DownloadOnToken(string tokenId)
		{
			IssuedToken token;
			lock (state)
			{
				token = state.Tokens.FirstOrDefault(x => x.TokenId == tokenId && x.IsLive);
			}
			DatasetEntry dataset = token == null ? null : data.FindFree(token.DatasetId);
			if (dataset == null)
				return Results.NotFound("This download token is not live.");
			return Results.File(data.Compressed(dataset), "application/x-gzip", string.Format("dataset-{0}.json.gz", dataset.DatasetId));
		}

		private IResult DisableToken(string tokenId)
		{
			lock (state)
			{
				IssuedToken token = state.Tokens.FirstOrDefault(x => x.TokenId == tokenId);
				if (token == null)
					return Results.NotFound("No download token has this id.");
				token.IsDisabled = true;
				state.Save();
			}
			return Json(new DataResponseModel { IsValid = true });
		}

		/// <summary>
		/// The path gives the phone number without its '+'. The ads are those of the dataset the number's
		/// installations last took a token for, else of every free dataset.
		/// </summary>
		private IResult AdsDownload(string phone)
		{
			string phoneNumber = "+" + phone.TrimStart('+');
			if (!IsInternationalNumber(phoneNumber))
				return Results.BadRequest(NumberFormError);
			int datasetId;
			lock (state)
			{
				datasetId = state.Tokens.Where(t => state.Installations.Any(i => i.Guid == t.InstallationGuid && i.PhoneNumber == phoneNumber))
					.OrderBy(t => t.Issued).Select(t => t.DatasetId).LastOrDefault();
			}
			DatasetEntry taken = data.FindFree(datasetId);
			return Results.File(data.AdsZip(taken != null ? new[] { taken } : data.FreeDatasets), "application/zip", "ads.zip");
		}

		#endregion

		#region helpers

		private static bool IsInternationalNumber(string phoneNumber)
		{
			return phoneNumber != null && InternationalNumber.IsMatch(phoneNumber);
		}

		private static string CheckNumberAndDevice(string phoneNumber, string deviceId)
		{
			if (!IsInternationalNumber(phoneNumber))
				return NumberFormError;
			if (string.IsNullOrWhiteSpace(deviceId))
				return "The device id is missing.";
			return null;
		}

		/// <summary>
		/// JSON the way the app's Newtonsoft.Json reads it (the models' own property names).
		/// </summary>
		private static IResult Json(object model)
		{
			return Results.Text(JsonConvert.SerializeObject(model), "application/json");
		}

		/// <summary>
		/// A POST whose JSON body is read into the core's request model; a body that is not one gets 400.
		/// </summary>
		private static void Post<TRequest>(IEndpointRouteBuilder api, string path, Func<TRequest, object> handler) where TRequest : class
		{
			api.MapPost(path, async (HttpRequest http) =>
			{
				TRequest request;
				try
				{
					request = JsonConvert.DeserializeObject<TRequest>(await new StreamReader(http.Body).ReadToEndAsync());
				}
				catch (JsonException)
				{
					request = null;
				}
				return request == null ? Results.BadRequest("The body is not a JSON " + typeof(TRequest).Name + ".") : Json(handler(request));
			});
		}

		#endregion
	}
}
