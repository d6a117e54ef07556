/*
 * Maps the BrandGeneric table, whose rows link a brand ID to a generic ID within a data subset,
 * and provides insert and lookup helpers over it. Each method takes a connection from
 * Database.DBConnection and disposes it in a using block, so no connection is held between calls.
 * The lookups turn a brand into its distinct generic IDs. The integer overload queries the table
 * directly. The Category overload loads all rows and filters them in memory, and the two-brand
 * overload merges both results. GetSynonymCategory goes the other way, from a generic to a brand,
 * and is the only method here that restricts rows to the current data subset.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite.Net.Attributes;

#endregion

namespace DrugInteractionApp.DAL
{
    [Table("BrandGeneric")]
    public class BrandGeneric
    {
        private static string _tableName = "BrandGeneric";

        public static string TableName
        {
            get { return _tableName; }
        }

        public int BrandGenericId { get; set; }

        /// <summary>
        /// Stores the brand Id
        /// </summary>
        [Indexed] public int BrandId { get; set; }

        /// <summary>
        /// Stores the generic Id
        /// </summary>
        [Indexed] public int GenericId { get; set; }

        /// <summary>
        /// dataSetId
        /// SID
        /// </summary>
        public int DataSubsetId { get; set; }

        /// <summary>
        /// Runs InsertSync on a task that is started at once. Any exception from the insert
        /// surfaces when the returned task is awaited.
        /// </summary>
        public Task Insert()
        {
            var task = new Task(InsertSync);
            task.Start();
            return task;
        }

        public void InsertSync()
        {
            try
            {
                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    db.Insert(this);
                }
            }
            catch (SQLite.Net.SQLiteException ex)
            {
                // Both handlers rethrow the original exception unchanged, so callers see the same
                // error they would without the try.
                throw;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static void InsertAllSync(List<BrandGeneric> genericsToInsert)
        {
            try
            {
                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    // The true argument runs all inserts in one transaction, so a failing row
                    // leaves none of the list inserted. An empty list inserts nothing.
                    db.InsertAll(genericsToInsert, true);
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
        /// <summary>
        /// Gets all the rows
        /// </summary>
        public static List<BrandGeneric> GetAllSync()
        {
            try
            {
                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    // Reads every row with no data-subset filter. GetGenericsSync(Category) builds
                    // on this full read.
                    return db.Table<BrandGeneric>().ToList();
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

        /// <summary>
        /// Returns list of generics for a brand
        /// </summary>
        /// <param name="brandId">The brand id</param>
        /// <returns>List of generic ids</returns>
        public static List<int> GetGenericsSync(int brandId)
        {
            try
            {
                List<int> genericIds = new List<int>();

                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    // The BrandId filter runs in the query and Distinct drops repeats. For
                    // example, rows (5,10), (5,10), (5,12) for brand 5 give [10, 12]. An unknown
                    // brand gives an empty list.
                    genericIds = (from brandGeneric in db.Table<BrandGeneric>()
                                  where brandGeneric.BrandId == brandId 
                                  select brandGeneric.GenericId).Distinct().ToList();
                }
                return genericIds;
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

        /// <summary>
        /// Returns list of generics for a brand
        /// </summary>
        /// <param name="brand">The brand object</param>
        /// <returns>List of generic ids</returns>
        public static List<int> GetGenericsSync(Category brand)
        {
            // A generic (type "G") maps to itself, so no lookup is made and the list holds only
            // its own CategoryId. CategoryType is not stored in the table, so it must already be
            // set on the object passed in.
            if (brand.CategoryType == "G")
            {
                return new List<int> { brand.CategoryId };
            }

            try
            {
                // Other types load the whole table through GetAllSync and filter by BrandId in
                // memory. No data-subset filter is applied.
                return GetAllSync().Where(brandGeneric => brandGeneric.BrandId == brand.CategoryId).Select(brandGeneric => brandGeneric.GenericId).Distinct().ToList();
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
        /// <summary>
        /// Returns list of generics from both the brands
        /// </summary>
        /// <param name="firstBrand">The first brand object</param>
        /// <param name="secondBrand">The second brand object</param>
        /// <returns>List of generic ids</returns>
        public static List<int> GetGenericsSync(Category firstBrand, Category secondBrand)
        {
            // Each argument is resolved separately and then repeats are removed. For example, [10,
            // 12] and [12, 14] give [10, 12, 14]. A generic passed as either argument adds its own
            // ID.
            return GetGenericsSync(firstBrand).Concat(GetGenericsSync(secondBrand)).Distinct().ToList();
        }

        public static int GetSynonymCategory(int id)
        {
            // Stays 0 when no row matches, because FirstOrDefault yields 0 for int. It also stays
            // 0 when any exception is caught below, so callers cannot tell a failure from a miss.
            int catId = 0;
            SQLite.Net.SQLiteConnection conn = null;
            try
            {
                using (conn = Database.DBConnection)
                {
                    // If several brands share the generic, the first row returned wins, since the
                    // query sets no order.
                    catId = (from x in conn.Table<BrandGeneric>() 
                             where x.GenericId == id && x.DataSubsetId == Database.DataSubsetId 
                             select x.BrandId).FirstOrDefault();
                }
            }
            catch (SQLite.Net.SQLiteException ex)
            {
            }
            catch (Exception ex)
            {
            }
            finally { if (conn != null) conn.Dispose(); }

            return catId;
        }
    }
}
