/*
 * Maps the Item table and reads dosage, strength and price data. Each static method gets a
 * connection from Database.DBConnection inside a using block and runs one query. The rows are
 * mapped by column name onto DosageWithStrengthModel, PriceViewModel or plain ids, and an empty
 * list is returned rather than null when nothing comes back. Price lookups read the Price table,
 * not Item, and are limited to the current Database.DataSubsetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DrugInteractionApp.ViewModel;
using SQLite.Net;
using SQLite.Net.Attributes;

namespace DrugInteractionApp.DAL
{
    [Table("Item")]
    public class Item
    {
        private const string _tableName = "Item";
        public static string TableName
        {
            get { return _tableName; }
        }
        
        /// <summary>
        /// Marked Indexed rather than PrimaryKey, so inserts keep the ids supplied in the objects.
        /// GetItemIds reads these values back.
        /// </summary>
        [Indexed]
        public int ItemId { get; set; }
        
        [Indexed]
        public int ItemCategoryId { get; set; }
        
        [Indexed]
        public int BrandId { get; set; }
        
        [Indexed]
        public int CompanyId { get; set; }

        public string BrandExtension { get; set; }

        public string DosageForm { get; set; }

        public string DosageFormExtension { get; set; }

        public string PackSize { get; set; }

        public string RegistrationNumber { get; set; }

        public string Strength { get; set; }

        /// <summary>
        /// Returns the number of rows the library reports as inserted. The true argument runs all
        /// inserts in one transaction, so a failure stores none of the list. Errors close the
        /// connection and are rethrown.
        /// </summary>
        public static int InsertAll(List<Item> items)
        {
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    int afterInsert = dbConnection.InsertAll(items, true);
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
        /// Selects only the two columns that DosageWithStrengthModel holds, for every item in the
        /// category, then sorts by DosageForm in memory. Rows with equal forms keep the order
        /// SQLite returned, since OrderBy is stable. Duplicate form and strength pairs are not
        /// merged.
        /// </summary>
        public static List<DosageWithStrengthModel> GetDosageStrength(int itemCatId)
        {
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                List<DosageWithStrengthModel> dosageStrength = new List<DosageWithStrengthModel>();
                try
                {
                    var query = string.Format("SELECT DosageForm, Strength FROM {0} WHERE {0}.ItemCategoryId = {1};", TableName, itemCatId);
                    var itemDosage = dbConnection.Query<DosageWithStrengthModel>(query);
                    if (itemDosage != null)
                    {
                        dosageStrength = itemDosage.OrderBy(x => x.DosageForm).ToList();
                    }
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
                dbConnection.Close();
                return dosageStrength;
            }
        }

        /// <summary>
        /// Works like the category overload but filters on the brand and company pair instead, so
        /// both must match.
        /// </summary>
        public static List<DosageWithStrengthModel> GetDosageStrength(int brandId, int companyId)
        {
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                List<DosageWithStrengthModel> dosageStrength = new List<DosageWithStrengthModel>();
                try
                {
                    var query = string.Format("SELECT DosageForm, Strength FROM {0} WHERE {0}.BrandId = {1} AND {0}.CompanyId = {2};",
                                               TableName, brandId, companyId);
                    var itemDosage = dbConnection.Query<DosageWithStrengthModel>(query);
                    if (itemDosage != null)
                    {
                        dosageStrength = itemDosage.OrderBy(x => x.DosageForm).ToList();
                    }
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
                dbConnection.Close();
                return dosageStrength;
            }
        }

        /// <summary>
        /// Returns the ItemId of every item that has both the given brand and the given company, or
        /// an empty list when none match.
        /// </summary>
        public static List<int> GetItemIds(int brandId, int companyId)
        {
            List<int> itemIds;
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    var itemIdsAll = dbConnection.Table<Item>().Where(x => x.BrandId == brandId && x.CompanyId == companyId).Select(x => x.ItemId);
                    itemIds = itemIdsAll != null ? itemIdsAll.ToList() : new List<int>();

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
                dbConnection.Close();
                return itemIds;
            }
        }

        /// <summary>
        /// Each id is formatted into the IN list, so [5, 9] gives "ItemId in (5,9)". Rows from
        /// other data subsets are excluded, and SQLite does the sorting by DosageForm. The alias
        /// renames DataSubsetCurrency to Currency for mapping by name.
        /// </summary>
        public static List<PriceViewModel> GetPrices(List<int> itemIds)
        {
            List<PriceViewModel> allItems = new List<PriceViewModel>();
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    var query = string.Format("SELECT BrandExtension, DosageForm, DosageFormExtension, Strength, PackSize, RetailPrice, DataSubsetCurrency AS Currency FROM Price WHERE ItemId in ({0}) AND DataSubsetId = {1} ORDER BY DosageForm;", string.Join(",", itemIds), Database.DataSubsetId);
                    var queriedPrices = dbConnection.Query<PriceViewModel>(query);
                    allItems = queriedPrices != null ? queriedPrices.ToList() : allItems;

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
                dbConnection.Close();
                return allItems;
            }
        }

        /// <summary>
        /// Reads prices for a brand and company pair within the current data subset. Unlike the
        /// id-list overload, this query sets no order, so rows come back in whatever order SQLite
        /// yields.
        /// </summary>
        public static List<PriceViewModel> GetPrices(int brandId, int companyId)
        {
            List<PriceViewModel> allItems = new List<PriceViewModel>();
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {
                    var query = string.Format("SELECT BrandExtension, DosageForm, DosageFormExtension, Strength, PackSize, RetailPrice, DataSubsetCurrency AS Currency FROM Price WHERE BrandId = {0} AND CompanyId = {1} AND DataSubsetId = {2};", brandId, companyId, Database.DataSubsetId);
                    var queriedPrices = dbConnection.Query<PriceViewModel>(query);
                    allItems = queriedPrices != null ? queriedPrices.ToList() : allItems;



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
                dbConnection.Close();
                return allItems;
            }
        }
    }

    /// <summary>
    /// Carries the two columns selected by GetDosageStrength. The library fills it by matching
    /// column names to these property names.
    /// </summary>
    public class DosageWithStrengthModel
    {
        public string DosageForm { get; set; }

        public string Strength { get; set; }
    }
}
