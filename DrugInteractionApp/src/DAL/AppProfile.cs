/*
 * Keeps the app profile in the AppProfile table together with a static in-memory copy in the
 * profile field. GetProfile fills that copy lazily. UpdateProfile, SetGUID and
 * SetSubscriptionExpiry write the table and then refresh the copy. ResetProfile, DeleteProfile and
 * RemoveOnStartMessage clear the copy so the next GetProfile reads the table again. UpdateProfile
 * deletes every row before inserting, so the table holds one row afterwards.
 */
using SQLite.Net;
using SQLite.Net.Attributes;
using System;
using System.Linq;

namespace DrugInteractionApp.DAL
{
    [Table("AppProfile")]
    public class AppProfile
    {
        #region private fields

        private static string _tableName = "AppProfile";

        /// <summary>
        /// Cache shared by all static members. Null, or a profile with an empty GUID, means the
        /// next GetProfile reads the table again.
        /// </summary>
        private static AppProfile profile;

        #endregion

        #region properites for table

        public string GUID { get; set; }
        public string Email { get; set; }
        public bool IsDataExist { get; set; }
        public string PhoneNumber { get; set; }
        public int SelectedDataset { get; set; }

        public string LastUpdateCheck { get; set; }
        public string LastDownloadDate { get; set; }
        public string ExpiryDate { get; set; }

        public string Message { get; set; }
        public string FreeDataMessage { get; set; }
        public string InteractionAdditionalInfo { get; set; }
        public int UpdateCheckInterval { get; set; }

        public int SelectedDataSubset { get; set; }

        public static int ProductId { get; private set; }
        /// <summary>
        /// App version
        /// </summary>
        public static string AppVersion { get; private set; }
        public static string InstituteName { get; private set; }
        public static string DeviceId { get; private set; }
        public static string AppDataType { get; set; }


        #endregion public propertes


        #region proeprties  and functions that are not saved in the DB

        public static DateTime LastUpdate { get; set; }
        public static DateTime LastRequest { get; set; }
        public static int UserId { get; set; }
        public static string UserEmail { get; set; }
        public static string SubscriptionType { get; set; }
        public static void SetSubscriptionExpiry(DateTime value)
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    // Only the first stored row is changed, and nothing is written when the table
                    // is empty. The date is stored through DateTime.ToString, so its text follows
                    // the current culture.
                    var profile = conn.Table<AppProfile>().FirstOrDefault();
                    if (profile != null)
                    {
                        profile.ExpiryDate = value.ToString();
                        conn.Update(profile, typeof(AppProfile));
                        // The local variable shadows the static cache, hence the full name here.
                        // Mirroring the value lets GetProfile return the new date without a
                        // reload, which requires the cache to be loaded by GetProfile beforehand.
                        DAL.AppProfile.profile.ExpiryDate = profile.ExpiryDate;
                    }
                }
                catch (SQLiteException)
                {
                    conn.Close();
                    throw;
                }
                catch (Exception)
                {
                    conn.Close();
                    throw;
                }
                conn.Close();
            }
        }
        #endregion


        #region static functions

        /// <summary>
        /// Gets and returns the app profile from the db
        /// If no profile found it returns a new empty profile
        /// </summary>
        /// <returns></returns>
        public static AppProfile GetProfile()
        {
            // A profile without a GUID is re-read on every call, so the empty default built below
            // is replaced by the stored row once a row exists.
            if (profile == null || profile.GUID == "" || profile.GUID == null)
            {
                using (var conn = Database.DBConnection)
                {
                    try
                    {
                        var result = conn.Table<AppProfile>().ToList();
                        if (result == null || result.Count < 1)
                        {
                            // Default used when the table is empty; it is cached but not saved.
                            profile = new AppProfile() { Email = "", IsDataExist = false, SelectedDataSubset = 0, SelectedDataset = 0 };
                        }
                        else
                        {
                            profile = result.FirstOrDefault();

                        }
                    }
                    catch (SQLiteException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }

            return profile;
        }

        /// <summary>
        /// Empty fields in the new profile take their values from the cached one, loaded first if
        /// needed, before the row is replaced.
        /// </summary>
        public static void UpdateProfile(AppProfile newProfile, bool isMultiThreadPossible = true)
        {
            if (newProfile != null)
            {
                // Blocks until the category and drug data report loaded; passing false skips the
                // wait.
                if (isMultiThreadPossible)
                    WaitForDatabaseAccess();
                // Loads the cache if needed, since the merge below reads the cached values.
                GetProfile();
                using (var conn = Database.DBConnection)
                {
                    try
                    {
                        // Only these six fields fall back to the cached profile. GUID, Email,
                        // IsDataExist, LastUpdateCheck, LastDownloadDate and the selected dataset
                        // ids are written as given, even when they are empty or zero.
                        if (newProfile.PhoneNumber == null || newProfile.PhoneNumber == "")
                            newProfile.PhoneNumber = profile.PhoneNumber;

                        if (newProfile.FreeDataMessage == null || newProfile.FreeDataMessage == "")
                            newProfile.FreeDataMessage = profile.FreeDataMessage;


                        if (newProfile.InteractionAdditionalInfo == null || newProfile.InteractionAdditionalInfo == "")
                            newProfile.InteractionAdditionalInfo = profile.InteractionAdditionalInfo;

                        if (newProfile.Message == null || newProfile.Message == "")
                            newProfile.Message = profile.Message;

                        if (newProfile.ExpiryDate == null || newProfile.ExpiryDate == "")
                            newProfile.ExpiryDate = profile.ExpiryDate;

                        // An interval of 0 counts as not set, so a new profile with 0 keeps a
                        // cached interval of, for example, 24.
                        if (newProfile.UpdateCheckInterval == 0)
                            newProfile.UpdateCheckInterval = profile.UpdateCheckInterval;

                        // Clearing the table before inserting leaves exactly one profile row.
                        conn.DeleteAll<AppProfile>();
                        conn.Insert(newProfile);

                        conn.Close();
                        ConsoleLogger.Output.Info(string.Format(
                            "Updated Profile: \n"
                            + "PhoneNumber: {0}\nGUID: {1}\nIsDataExist: {2}\nEmail: {3}\nDownload Date: {4}\nUpdate Date: {5}\n",
                            newProfile.PhoneNumber, newProfile.GUID, newProfile.IsDataExist, newProfile.Email, newProfile.LastDownloadDate, newProfile.LastUpdateCheck), "CynoTo");
                    }
                    catch (SQLiteException ex)
                    {
                        ConsoleLogger.Output.Error("Error while updating profile: " + ex.Message, "CynoTo");
                        conn.Close();
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ConsoleLogger.Output.Error("Error while updating profile: " + ex.Message, "CynoTo");
                        conn.Close();
                        throw;
                    }
                }
                // The cache takes the merged profile only after the write succeeded; an exception
                // leaves the old cached value in place.
                profile = newProfile;
            }
        }

        private static void WaitForDatabaseAccess()
        {
            ConsoleLogger.Output.Info("Update Profile: Waiting for Database availablity", "CynoTo");
            // Spins without sleeping until all three load flags are set, so it does not return
            // until those loads finish.
            while (!Category.isNamesLoaded || !Category.isDataLoaded || !DrugViewModel.IsDataLoaded)
                ;
            ConsoleLogger.Output.Info("Database access achieved.", "CynoTo");
        }


        private static void DeleteAll()
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    conn.DeleteAll<AppProfile>();
                    conn.Close();
                }
                catch (SQLiteException)
                {
                    conn.Close();
                    throw;
                }
                catch (Exception)
                {
                    conn.Close();
                    throw;
                }
            }
        }

        

        internal static void SetGUID(string guid, bool isMultiThreadedPossible = true)
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    // Starts from the stored row, not the cache, then lets UpdateProfile merge the
                    // empty fields and replace the table.
                    var profile = conn.Table<AppProfile>().FirstOrDefault();
                    if (profile == null)
                        profile = new AppProfile();
                    profile.GUID = guid;
                    UpdateProfile(profile, isMultiThreadedPossible);
                }
                catch (SQLiteException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public static void ResetProfile()
        {
            // The next GetProfile call reads the table again.
            AppProfile.profile = null;
        }

        internal static void DeleteProfile()
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    conn.DeleteAll<AppProfile>();
                }
                catch (SQLiteException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
                // Reached only when the delete succeeded, so a failure leaves the cache untouched.
                profile = null;
            }
        }


        internal static void RemoveOnStartMessage()
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    // Blanks the message in every row. Resetting the cache afterwards makes
                    // GetProfile return the blank text instead of the old cached message.
                    conn.Execute(string.Format("UPDATE {0} SET Message = '';", _tableName));
                    ResetProfile();
                }
                catch (SQLiteException ex)
                {
                    ConsoleLogger.Output.Error(ex.Message, "CynoTo");
                    throw ex;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        internal static string GetInteractionAdditionalInfo()
        {
            // Served from the cache, which is loaded on first use.
            return AppProfile.GetProfile().InteractionAdditionalInfo;
        }

        #endregion
    }
}
