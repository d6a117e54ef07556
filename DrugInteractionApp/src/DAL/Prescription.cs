/*
 * Reads and writes the Prescription table, which holds text for each item category and
 * prescription type. Rows with PrescriptionTypeId 1 are read on their own by
 * GetPrescriptionContent and GetContentIds, while GetPrescriptionInfo joins every other type with
 * PrescriptionType to get its name, colour and order. Each method opens a connection, closes it on
 * both success and failure, and rethrows any error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net.Attributes;
using SQLite.Net;

namespace DrugInteractionApp.DAL
{
    [Table("Prescription")]
    public class Prescription
    {
        private const String tableName = "Prescription";
        public static string TableName
        {
            get { return tableName; }
        }
        [Indexed]
        public Int32 PrescriptionId { get; set; }
        [Indexed]
        public Int32 ItemCategoryId { get; set; }
        public Int32 PrescriptionTypeId { get; set; }
        public string PrescriptionText { get; set; }

        /// <summary>
        /// Bulk insert that returns the number of rows inserted and closes the connection before
        /// returning or rethrowing.
        /// </summary>
        public static Int32 InsertAll(List<Prescription> prescriptions)
        {
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    Int32 rowsInserted = dbConnection.InsertAll(prescriptions);
                    dbConnection.Close();
                    return rowsInserted;
                }
                catch (SQLiteException sqlEx)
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
        /// Returns the type-1 text for one category, or String.Empty when no row matches.
        /// </summary>
        public static String GetPrescriptionContent(Int32 itemCategoryId)
        {
            String preContent = String.Empty;
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    // The id is written straight into the SQL. For example, 42 gives "... WHERE
                    // ItemCategoryId = 42 AND PrescriptionTypeId = 1;".
                    String query = String.Format("SELECT PrescriptionText FROM {0} WHERE ItemCategoryId = {1} AND PrescriptionTypeId = {2};", TableName, itemCategoryId, 1);

                    // The query selects only PrescriptionText, so the other properties of the
                    // mapped object keep their defaults. If several rows match, the first one
                    // returned is used.
                    var preResult = dbConnection.Query<Prescription>(query).FirstOrDefault();
                    preContent = preResult != null ? preResult.PrescriptionText : preContent;
                }
                catch (SQLiteException sqlEx)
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
            }
            return preContent;
        }
        /// <summary>
        /// Returns the PrescriptionId of every type-1 row whose ItemCategoryId is in the given
        /// list. The LINQ Where clause is translated by the library into SQL.
        /// </summary>
        public static List<int> GetContentIds(List<int> itemCategoryIds)
        {
            List<int> contentIds = new List<int>();
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    contentIds = dbConnection.Table<DAL.Prescription>()
                                        .Where(p => itemCategoryIds.Contains(p.ItemCategoryId) && p.PrescriptionTypeId == 1)
                                        .Select(p => p.PrescriptionId).ToList();
                }
                catch (SQLiteException sqlEx)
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
            }
            return contentIds;
        }
        /// <summary>
        /// Returns every non-type-1 entry for one category, each paired with its type's name,
        /// colour and sequence.
        /// </summary>
        public static List<PrescriptionInfo> GetPrescriptionInfo(int itemCategory)
        {
            List<PrescriptionInfo> listPrescription = new List<PrescriptionInfo>();
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    // The join on PrescriptionTypeId links each text to its type. DISTINCT removes
                    // rows that are identical in all five columns, and ORDER BY TypeSequence
                    // decides the display order.
                    String query = String.Format(@"SELECT DISTINCT PrescriptionType.TypeName, PrescriptionType.TypeColour, Prescription.PrescriptionText, Prescription.ItemCategoryId, PrescriptionType.TypeSequence FROM Prescription, PrescriptionType WHERE Prescription.ItemCategoryId = {0} AND Prescription.PrescriptionTypeId = PrescriptionType.PrescriptionTypeId AND PrescriptionType.PrescriptionTypeId <> 1 ORDER BY PrescriptionType.TypeSequence;", itemCategory);

                    // Columns are mapped onto PrescriptionInfo by name, which is why the selected
                    // column names match its properties.
                    var prescriptionText = dbConnection.Query<PrescriptionInfo>(query);
                    listPrescription = (prescriptionText != null) ? prescriptionText : listPrescription;
                }
                catch (SQLiteException sqlEx)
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
            }
            return listPrescription;
        }
    }

    /// <summary>
    /// Result shape for GetPrescriptionInfo. Its property names must match the selected columns for
    /// the mapping to fill them.
    /// </summary>
    public class PrescriptionInfo
    {
        public int TypeColour { get; set; }
        public string TypeName { get; set; }
        public int ItemCategoryId { get; set; }
        public string PrescriptionText { get; set; }
        public int TypeSequence { get; set; }
    }
}
