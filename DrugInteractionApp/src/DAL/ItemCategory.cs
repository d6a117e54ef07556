/*
 * Maps the ItemCategory table and reads it through static helpers, each of which takes a
 * connection from Database.DBConnection inside a using block so that it is disposed on exit. Rows
 * are bulk-inserted in one transaction. The lookups map a list of item category ids to drug
 * category ids or therapeutic ids, or fetch one category by content id. Each lookup finishes
 * reading its results before the using block ends, because the connection is gone afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite.Net;
using SQLite.Net.Attributes;

namespace DrugInteractionApp.DAL
{
    [Table("ItemCategory")]
    public class ItemCategory
    {
        /// <summary>
        /// TableName is formatted into raw SQL in GetItemCategory, so it has to match the name in
        /// the Table attribute.
        /// </summary>
        private const string _tableName = "ItemCategory";
        public static string TableName
        {
            get { return _tableName; }
        }
        
        /// <summary>
        /// Indexed but not a primary key, so the id is stored exactly as the caller sets it and
        /// nothing here rejects duplicates.
        /// </summary>
        [Indexed]
        public int ItemCategoryId { get; set; }

        /// <summary>
        /// Nullable because some item categories have no content or drug category.
        /// </summary>
        public int? ContentId { get; set; }

        public int TherapeuticId { get; set; }
        
        /// <summary>
        /// A null value means the category has no drug category, and GetDrugCatIds skips those
        /// rows.
        /// </summary>
        public int? DrugCategoryId { get; set; }

        public bool IsBrandwise { get; set; }

        /// <summary>
        /// The true argument runs every insert in one transaction, and the count of inserted rows
        /// is returned. For example, a list of three categories returns 3.
        /// </summary>
        public static int InsertAll(List<ItemCategory> itemCategories)
        {
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    int afterInsert = dbConnection.InsertAll(itemCategories, true);
                    dbConnection.Close();
                    return afterInsert;
                }
                catch (SQLiteException ex)
                {
                    dbConnection.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    dbConnection.Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the DrugCategoryId of every item category in the list that has a drug category.
        /// </summary>
        public static List<int> GetDrugCatIds(List<int> itemCategoryIds)
        {
            List<int> drugCategoryIds = new List<int>();
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    dbConnection.Table<ItemCategory>().Where(x => itemCategoryIds.Contains(x.ItemCategoryId));
                    // The null check lets .Value run without failing. For example, ids [1, 2]
                    // where category 2 has no drug category return only category 1's
                    // DrugCategoryId.
                    var allDrugCats =
                    dbConnection.Table<ItemCategory>().Where(x => itemCategoryIds.Contains(x.ItemCategoryId) && x.DrugCategoryId != null).Select(itemCat => itemCat.DrugCategoryId.Value);

                    // The query runs here while the connection is still open; duplicates are kept,
                    // one entry per matching row.
                    drugCategoryIds = allDrugCats.ToList();

                    return drugCategoryIds;
                }
                catch (SQLiteException ex)
                {
                    // The exception is rethrown without an explicit Close, but leaving the using
                    // block still disposes the connection.
                    throw;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }



        /// <summary>
        /// Returns the TherapeuticId of each matching item category, one per row, duplicates
        /// included.
        /// </summary>
        public static List<int> GetTherapeuticCatIds(List<int> itemCategoryIds)
        {
            List<int> itemTherapeutics = new List<int>();

            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    dbConnection.Table<ItemCategory>().Where(x => itemCategoryIds.Contains(x.ItemCategoryId));
                    // No null check is needed because TherapeuticId is a plain int. An id list
                    // with no matches yields an empty list.
                    var therapeutics =
                        dbConnection.Table<ItemCategory>()
                                    .Where(x => itemCategoryIds.Contains(x.ItemCategoryId))
                                    .Select(itemCat => itemCat.TherapeuticId);

                    itemTherapeutics = therapeutics.ToList();

                    return itemTherapeutics;
                }
                catch (SQLiteException ex)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        public static List<List<int>> GetAlternatives(List<int> itemCategories)
        {
            List<List<int>> alternativeIds = new List<List<int>>();
            List<int> therapeuticIds = new List<int>();
            List<int> genericIds = new List<int>();
            List<int> brandIds = new List<int>();
            return alternativeIds;
        }

        /// <summary>
        /// Looks up the first item category with the given content id. Returns a new empty
        /// ItemCategory, never null, when none matches.
        /// </summary>
        public static ItemCategory GetItemCategory(int contentId)
        {
            ItemCategory itemCategory = new ItemCategory();
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    // The int is formatted straight into the SQL text, so contentId 5 gives
                    // "ContentId = 5". Rows whose ContentId is null never satisfy the equality.
                    var query = string.Format("SELECT * FROM {0} WHERE ContentId = {1};", TableName, contentId);
                    // With several rows sharing a content id, the first row SQLite returns is
                    // taken. There is no ORDER BY, so which row that is stays unspecified.
                    var itCat = dbConnection.Query<ItemCategory>(query).FirstOrDefault();
                    // Closed before returning because the single result is already materialised.
                    dbConnection.Close();
                    itemCategory = itCat != null ? itCat : itemCategory;

                    return itemCategory;
                }
                catch (SQLiteException ex)
                {
                    // Close is called before the rethrow, and the using block then disposes the
                    // connection as well.
                    dbConnection.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    dbConnection.Close();
                    throw;
                }
            }
        }

    }
}
