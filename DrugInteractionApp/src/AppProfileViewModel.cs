/*
 * Gives the UI a view of the stored app profile kept by the data layer. Static members fetch the
 * profile with AppProfile.GetProfile, change one field and save it with UpdateProfile. GetProfile
 * and SetProfile copy the whole set into and out of instance properties. Dates are stored as
 * strings, and the update-check time is written in UTC. The same profile decides whether login, an
 * expiry prompt or free-data handling applies.
 */
using System;
using System.Net.Http;
using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIModel;

namespace DrugInteractionApp
{
	public class AppProfileViewModel
	{
		/// <summary>
		/// Login is needed unless a stored profile has a non-empty phone number; a null profile,
		/// null number or empty number all give true.
		/// </summary>
		public static bool IsLoginRequired {
			get {
				bool isLoginRequired = true;

				AppProfile appProfile = AppProfile.GetProfile ();
				ConsoleLogger.Output.Info(appProfile != null && appProfile.PhoneNumber != null ? "Phone Number : " + appProfile.PhoneNumber + " IsDataExist: " + appProfile.IsDataExist.ToString() : "Profile is null");

				if (appProfile != null && appProfile.PhoneNumber != null && appProfile.PhoneNumber != "")
					isLoginRequired = false;

				return isLoginRequired;
			}
		}
		private static bool isAuthenticated;

		public string Email { get; set; }

		public bool IsDataExist { get; set; }

		public int SelectedDataSubsetId { get; set; }

		public int SelectedDatasetId { get; set; }

		public string GUID { get; set; }

		public static string FilePath {
			get {
				return DAL.Database.FilePath;
			}
		}

		public static string InteractionAdditionalInfo {
			get {
				return DAL.AppProfile.GetProfile().InteractionAdditionalInfo;
			}
		}

		public static DatasetViewModel SelectedDataSubset {
			get {
				// Uses the subset id the Database currently holds, and returns null when no subset
				// with that id is found.
				DataSubset dataSubset = DAL.DataSubset.Get (DAL.Database.DataSubsetId);
				if (dataSubset != null)
					return new DatasetViewModel (dataSubset.DataSubsetId, dataSubset.DataSubsetName);
				return null;
			}
		}

		public static string PhoneNumber {
			get { 
				AppProfile appProfile = DAL.AppProfile.GetProfile ();
				if (appProfile == null)
					return "";
				return appProfile.PhoneNumber;
			} 
			set { 
				AppProfile appProfile = DAL.AppProfile.GetProfile ();
				appProfile.PhoneNumber = value;
				AppProfile.UpdateProfile (appProfile, false);
			}
		}

		public DateTime DataDownloadDate { get; set; }

		public DateTime DataUpdateCheck { get; set; }

		/// <summary>
		/// Missing or unparseable date strings leave the default DateTime. The update-check value
		/// is stored in UTC and turned to local here, while the download date is used as parsed.
		/// </summary>
		public static AppProfileViewModel GetProfile ()
		{
			AppProfile appProfile = new AppProfile ();
			appProfile = AppProfile.GetProfile ();
			DateTime downloadDate = new DateTime ();
			DateTime updateCheck = new DateTime ();

			DateTime.TryParse (appProfile.LastDownloadDate, out downloadDate);

			if (DateTime.TryParse (appProfile.LastUpdateCheck, out updateCheck))
				updateCheck = updateCheck.ToLocalTime ();

			return new AppProfileViewModel {  
				Email = appProfile.Email,
				IsDataExist = appProfile.IsDataExist,
				SelectedDataSubsetId = appProfile.SelectedDataSubset,
				SelectedDatasetId = appProfile.SelectedDataset,
				DataDownloadDate = downloadDate,
				DataUpdateCheck = updateCheck,
				GUID = appProfile.GUID 
			};
		}

		public static void SetProfile (AppProfileViewModel newProfile, bool isMultiThreadPossible = true)
		{
			if (newProfile != null) {
				string timeStamp = "";
				string updateCheck = "";

				// A default DateTime means no date, so it is saved as an empty string.
				if (newProfile.DataDownloadDate != new DateTime ())
					timeStamp = newProfile.DataDownloadDate.ToString ();

				if (newProfile.DataUpdateCheck != new DateTime ())
					updateCheck = newProfile.DataUpdateCheck.ToUniversalTime ().ToString ();


				// The phone number comes from the stored profile through the static PhoneNumber,
				// not from newProfile, so it keeps its current value.
				AppProfile.UpdateProfile (new AppProfile {  
					Email = newProfile.Email,
					IsDataExist = newProfile.IsDataExist,
					SelectedDataSubset = newProfile.SelectedDataSubsetId,
					SelectedDataset = newProfile.SelectedDatasetId,
					GUID = newProfile.GUID,
					PhoneNumber = PhoneNumber,
					LastDownloadDate = timeStamp,
					LastUpdateCheck = updateCheck
				}, isMultiThreadPossible);
			}
		}

		public static int ApplicationId {
			get {
				return 1;
			}
		}

		public static int ApplicationVersion {
			get {
				return 5;
			}
		}

		internal static void SetGUID (string guid, bool isMultiThreadedpossible = true)
		{
			AppProfile.SetGUID (guid, isMultiThreadedpossible);
		}

		/// <summary>
		/// Gives the default DateTime when there is no profile or the text doesn't parse. The
		/// setter formats with ToString, which the getter's TryParse reads back.
		/// </summary>
		public static DateTime LastDownloadDate {
			get {
				DateTime date = new DateTime ();
				AppProfile profile = DAL.AppProfile.GetProfile ();
				if (profile != null) {
					DateTime.TryParse (profile.LastDownloadDate, out date);
				}

				return date;
			}
			set {
				AppProfile profile = DAL.AppProfile.GetProfile ();
				string downloadDate = value.ToString ();
				profile.LastDownloadDate = downloadDate;
				AppProfile.UpdateProfile (profile);
			}
		}

		/// <summary>
		/// The setter converts to UTC before formatting and the getter converts back, so callers
		/// work in local time.
		/// </summary>
		public static DateTime LastUpdateCheckDate {
			get { 
				DateTime date = new DateTime ();
				AppProfile profile = DAL.AppProfile.GetProfile ();
				if (profile != null) {
					DateTime.TryParse (profile.LastUpdateCheck, out date);
				}

				// convert to local and return
				date = date.ToLocalTime ();
				return date;
			} 
			set {
				ConsoleLogger.Output.Info ("Updating Update Check time: " + value.ToString ());
				AppProfile profile = DAL.AppProfile.GetProfile ();
				value = value.ToUniversalTime ();
				string updateCheck = value.ToString ();
				profile.LastUpdateCheck = updateCheck;
				AppProfile.UpdateProfile (profile, false);
			}
		}

		/// <summary>
		/// The setter ignores MinValue and MaxValue and keeps only the date part, using the short
		/// date pattern "d".
		/// </summary>
		public static DateTime ExpiryDate {
			get { 
				DateTime date = new DateTime ();
				AppProfile profile = DAL.AppProfile.GetProfile ();
				if (profile != null) {
					DateTime.TryParse (profile.ExpiryDate, out date);
				}
				return date;
			} 
			set {
				if (value != DateTime.MinValue && value != DateTime.MaxValue) {
					AppProfile profile = DAL.AppProfile.GetProfile ();
					profile.ExpiryDate = value.ToString ("d");
					AppProfile.UpdateProfile (profile, false);
				}
			}
		}

		/// <summary>
		/// Free data means the expiry text is null, empty, equal to the formatted MinValue, or
		/// unparseable. Any other parseable date gives false, past or future.
		/// </summary>
		public static bool IsFreeData ()
		{
			AppProfile profile = DAL.AppProfile.GetProfile ();

			DateTime expiryDate = DateTime.MinValue;
			if (profile.ExpiryDate == null || profile.ExpiryDate == "" || profile.ExpiryDate == expiryDate.ToString () || !DateTime.TryParse (profile.ExpiryDate, out expiryDate)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resets the database first, then deletes and resets the profile, then resets the drug,
		/// category and interaction view models.
		/// </summary>
		public static void ResetApplication (bool isMultiThreadedPossible = true)
		{
			DAL.Database.ResetDatabaseSync (isMultiThreadedPossible);
			AppProfile.DeleteProfile ();
			AppProfile.ResetProfile ();
			DrugViewModel.Reset ();
			ViewModel.CategoryViewModel.Reset ();
			InteractionViewModel.Reset ();
		}

		/// <summary>
		/// A null message becomes an empty string, as in GetOnStartMessage.
		/// </summary>
		public static string GetFreeDataMessage ()
		{
			string message = AppProfile.GetProfile ().FreeDataMessage;
			if (message != null)
				return message;
			return "";
		}

		public static string GetOnStartMessage ()
		{
			string message = AppProfile.GetProfile ().Message;
			if (message != null)
				return message;
			return "";
		}
		public static void RemoveMessageOnStart ()
		{
			AppProfile.RemoveOnStartMessage ();
		}

		public static int GetUpdateCheckInterval ()
		{
			return AppProfile.GetProfile ().UpdateCheckInterval;
		}

		/// <summary>
		/// TotalDays is truncated toward zero: 15.9 days ahead gives 15 and prompts, while 16.2
		/// gives 16 and doesn't. An unset expiry reads as the default DateTime, so the count is far
		/// negative and the method returns true.
		/// </summary>
		public static bool IsExpiryPromptRequired (out int numOfDaysRemaining)
		{
			int minNumOfDays = 15;
			DateTime expiryDate = ExpiryDate;
			DateTime today = DateTime.Now;
			numOfDaysRemaining = (int)(expiryDate - today).TotalDays;
			return numOfDaysRemaining <= minNumOfDays;
		}
	}
}
