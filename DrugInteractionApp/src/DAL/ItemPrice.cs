/*
 * Maps rows of the ItemPrice table, where each row holds the prices for one item in one data
 * subset, and bulk-inserts them. ItemId and DataSubsetId are indexed so that lookups by item or by
 * subset stay fast.
 */
using System;
using System.Collections.Generic;
using SQLite.Net.Attributes;
using SQLite.Net;

namespace DrugInteractionApp.DAL
{
    [Table("ItemPrice")]
    public class ItemPrice
    {

        private const String _tableName = "ItemPrice";
        public static String TableName { get { return _tableName; } }
        public Int32 ItemPriceId { get; set; }

        [Indexed]
        public Int32 ItemId { get; set; }
        /// <summary>
        /// The price columns are nullable, so a missing price is stored as NULL rather than as
        /// zero.
        /// </summary>
        public decimal? TradePrice { get; set; }
        public decimal? RetailPrice { get; set; }
        public decimal? InPatientPrice { get; set; }
        public bool AutoUpdatePrice { get; set; }
        [Indexed]
        public Int32 DataSubsetId { get; set; }

        /// <summary>
        /// Inserts the whole list in one call and returns the row count that the library reports.
        /// The connection is closed on both success and failure before the call returns, and each
        /// exception is rethrown unchanged.
        /// </summary>
        public static Int32 InsertAll(List<ItemPrice> itemPrices)
        {
            using (var dBConnection = Database.DBConnection)
            {
                try
                {
                    Int32 rowsInserted = dBConnection.InsertAll(itemPrices);
                    dBConnection.Close();
                    return rowsInserted;
                }
                catch (SQLiteException sqlEx)
                {
                    dBConnection.Close();
                    throw;
                }
                catch (Exception ex)
                {
                    dBConnection.Close();
                    throw;
                }
            }
        }
    }
}
