/*
 * Maps the Category table of ID and name pairs and reads related CategoryInfo and Brand data,
 * returning category lists chosen by ID range, by join or by data subset. Two static loaders,
 * LoadData and GetAllNames, fill one shared cache, AllDrugs, with CategoryInfo rows for the
 * current subset. The isDataLoaded and isNamesLoaded flags decide whether a call queries the
 * database or returns the cached list, and Reset empties the cache and clears both flags. The
 * async wrappers start a task around the matching synchronous method. Each query method takes its
 * own connection from Database.DBConnection inside a using block and rethrows any failure.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrugInteractionApp.DAL
{
    [Table("Category")]
    public class Category
    {
        private static string _tableName = "Category";

        public static string TableName
        {
            get { return _tableName; }
        }

        [Indexed]
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// Not stored in the table. Values exist only on objects whose properties were set in code,
        /// such as the "G" check in BrandGeneric.GetGenericsSync.
        /// </summary>
        [Ignore]
        public string CategoryType { get; set; }
        [Ignore]
        public string GenericName { get; set; }

        /// <summary>
        /// Shared cache holding the rows from whichever of LoadData (nine columns) or GetAllNames
        /// (three columns) filled it last. Both methods return this same list instance.
        /// </summary>
        internal static List<CategoryInfo> AllDrugs;

        public static bool isDataLoaded = false;
        public static bool isNamesLoaded = false;

        /// <summary>
        /// The task result is the value InsertSync gets back from db.Insert for this object.
        /// </summary>
        public Task<int> Insert()
        {
            var task = new Task<int>(() => { return InsertSync(); });
            task.Start();
            return task;
        }

        public static Task<List<CategoryInfo>> LoadDataAsync()
        {
            var task = new Task<List<CategoryInfo>>(() => { return LoadData(); });
            task.Start();
            return task;
        }

        public static Task<List<CategoryInfo>> GetAllNamesAsync()
        {
            var task = new Task<List<CategoryInfo>>(() => { return GetAllNames(); });
            task.Start();
            return task;
        }

        public int InsertSync()
        {
            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {
                    return db.Insert(this);
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// The true argument inserts the whole list in one transaction, as in
        /// BrandGeneric.InsertAllSync.
        /// </summary>
        public static void InsertAllSync(List<Category> drugsToInsert)
        {
            try
            {
                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    db.InsertAll(drugsToInsert, true);
                }
            }
            catch (SQLite.Net.SQLiteException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static List<CategoryInfo> LoadData()
        {
            // Queries only when the flag is false. Otherwise it returns the cached list unchanged.
            if (!isDataLoaded)
            {
                List<CategoryInfo> drugs = new List<CategoryInfo>();
                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    try
                    {
                        DateTime starttime = DateTime.Now;
                        // Rows with DataSubsetId -1 are returned for every subset, alongside those
                        // matching the current Database.DataSubsetId, which is bound to the ?
                        // placeholder.
                        drugs = db.Query<CategoryInfo>(
                            "SELECT DataSubsetId, CategoryId, CategoryName, CompanyId, ItemCategoryId, ContentId, " +
                            "TherapeuticId, DrugCategoryId, GenericCount FROM CategoryInfo WHERE DataSubsetId = ? OR DataSubsetId = -1;",
                            Database.DataSubsetId);


                        // Logs how long the query took, in seconds.
                        ConsoleLogger.Output.Info(
                            "Complete data with 9 fields query duration: " + (DateTime.Now - starttime).TotalSeconds
                                .ToString() + " seconds.", "CynoTo");

                        db.Close();
                    }
                    catch (SQLite.Net.SQLiteException ex)
                    {
                        db.Close();
                        throw;
                    }
                    catch (Exception ex)
                    {
                        db.Close();
                        throw;
                    }
                }
                // The cache is replaced only after the query succeeds. An exception leaves the
                // previous AllDrugs in place.
                AllDrugs = drugs;
            }
            return AllDrugs;
        }

        /// <summary>
        /// Gets all the categories names.
        /// </summary>
        public static List<CategoryInfo> GetAllNames()
        {
            if (!isNamesLoaded)
            {
                List<CategoryInfo> drugs = new List<CategoryInfo>();
                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    try
                    {
                        // Reads only three columns, so the other CategoryInfo fields in the cached
                        // rows stay at their defaults.
                        drugs = db.Query<CategoryInfo>(
                            "SELECT CategoryId, CategoryName, GenericCount FROM CategoryInfo WHERE DataSubsetId = ? OR DataSubsetId = -1;",
                            Database.DataSubsetId);
                        ConsoleLogger.Output.Info("Hasd", "CynoTo");
                        ConsoleLogger.Output.Info(Database.DataSubsetId.ToString(), "CynoTo");

                        db.Close();
                        isNamesLoaded = true;
                        // Clearing isDataLoaded makes the next LoadData call query again, because
                        // the cache now lacks the full nine-column data.
                        isDataLoaded = false;
                    }
                    catch (SQLite.Net.SQLiteException ex)
                    {
                        db.Close();
                        throw;
                    }
                    catch (Exception ex)
                    {
                        db.Close();
                        throw;
                    }
                }
                AllDrugs = drugs;
            }
            return AllDrugs;
        }

        public static List<Category> GetCompanies()
        {
            List<Category> companies = new List<Category>();
            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {
                    // The bounds are exclusive, so this selects IDs 6,000,000 through 6,999,999.
                    // ToList never yields null, so when nothing matches the result is an empty
                    // list.
                    int lowerBound = 5999999;
                    int upperBound = 7000000;
                    var exists = db.Table<Category>().Where(x => x.CategoryId > lowerBound && x.CategoryId < upperBound).ToList();
                    if (exists != null)
                    {
                        companies = exists;
                    }
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }
                db.Close();
            }
            return companies;
        }

        public static List<Category> GetGenericsAndMisc()
        {
            List<Category> categories = new List<Category>();

            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {
                    // With the two table names filled in, this becomes SELECT DISTINCT Category.*
                    // FROM Category JOIN BrandGeneric ON Category.CategoryId =
                    // BrandGeneric.GenericId. That returns each category used as a generic in at
                    // least one brand link, once however many brands share it, with no data-subset
                    // filter.
                    string query = string.Format("SELECT DISTINCT {0}.* FROM {0} JOIN {1} ON {0}.{0}Id = {1}.GenericId", TableName, BrandGeneric.TableName);
                    List<Category> cats = db.Query<Category>(query);

                    if (cats != null && cats.Count > 0)
                    {
                        categories = cats;
                    }
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }
                db.Close();
            }
            return categories;
        }

        public static List<Category> GetTherapeuticCategories()
        {
            List<Category> therapeuticCategories = new List<Category>();
            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {

                    // The exclusive bounds select IDs 1,000,000 through 1,999,999.
                    int lowerBound = 999999;
                    int upperBound = 2000000;
                    var exists = db.Table<Category>().Where(x => x.CategoryId > lowerBound && x.CategoryId < upperBound).ToList();
                    if (exists != null && exists.Count > 0)
                    {
                        therapeuticCategories = exists;
                    }
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }

                db.Close();
            }
            return therapeuticCategories;
        }

        public static List<Category> GetContentTitles()
        {
            List<Category> contentTitles = new List<Category>();
            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {
                    // The exclusive bounds select IDs 5,000,000 through 5,999,999.
                    int lowerBound = 4999999;
                    int upperBound = 6000000;
                    var exists = db.Table<Category>().Where(x => x.CategoryId > lowerBound && x.CategoryId < upperBound).ToList();
                    if (exists != null && exists.Count > 0)
                    {
                        contentTitles = exists;
                    }
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }
                db.Close();
            }
            return contentTitles;
        }

        public static string GetDrugCategoryName(int drugCatId)
        {
            string drugCatName = string.Empty;
            using (SQLite.Net.SQLiteConnection conn = Database.DBConnection)
            {
                try
                {
                    // An unknown ID yields an empty string rather than null.
                    Category cat = conn.Table<Category>().FirstOrDefault(x => x.CategoryId == drugCatId);
                    drugCatName = cat != null ? cat.CategoryName : string.Empty;
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    conn.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw;
                }
                conn.Close();
            }
            return drugCatName;
        }

        public static List<CategoryInfo> GetBrands()
        {
            List<CategoryInfo> BrandList = new List<CategoryInfo>();

            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {
                    // Reads the Brand table into CategoryInfo objects. It keeps only IDs below
                    // 1,000,000 in the current subset, so rows with DataSubsetId -1 are not
                    // included here.
                    string query = "SELECT * FROM Brand WHERE CategoryId < 1000000 AND DataSubsetId = ?";
                    BrandList = db.Query<CategoryInfo>(query, Database.DataSubsetId);
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw;
                }

                db.Close();
            }

            return BrandList;
        }

        public static List<int> GetBrandIds(int therapeuticId)
        {
            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                List<int> BrandIds = new List<int>();

                try
                {
                    // Matches only the current subset, unlike LoadData, which also takes -1 rows.
                    // An unknown therapeutic ID gives an empty list.
                    BrandIds = (from x in db.Table<CategoryInfo>() where x.DataSubsetId == Database.DataSubsetId && x.TherapeuticId == therapeuticId select x.CategoryId).ToList();
                    db.Close();
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }

                return BrandIds;
            }
        }

        public static List<Category> GetDrugCategories()
        {
            List<Category> drugCategories = new List<Category>();
            using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
            {
                try
                {
                    // Returns each category that some CategoryInfo row in the current subset names
                    // as its DrugCategoryId. DISTINCT collapses the many rows that share one drug
                    // category.
                    string query = string.Format("SELECT DISTINCT {0}.* from {0} JOIN {1} ON {1}.DrugCategoryId = {0}.CategoryId AND {1}.DataSubsetId = ?;",
                        TableName, CategoryInfo.TableName);
                    List<Category> cats = db.Query<Category>(query, Database.DataSubsetId);

                    if (cats != null && cats.Count > 0)
                    {
                        drugCategories = cats;
                    }
                }
                catch (SQLite.Net.SQLiteException ex)
                {
                    db.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    db.Close();
                    throw;
                }
                db.Close();
            }
            return drugCategories;
        }

        internal static void Reset()
        {
            // Clear empties the list in place, so any caller still holding the list returned by
            // LoadData or GetAllNames sees it emptied too.
            if (AllDrugs != null)
            {
                AllDrugs.Clear();
                AllDrugs = null;
            }
            // Clearing both flags makes the next LoadData or GetAllNames call query the database
            // again.
            isDataLoaded = false;
            isNamesLoaded = false;
        }
    }
}
