/*
 * Maps the CategoryInfo SQLite table. Static helpers bulk insert rows, rebuild the table from
 * three source queries, and look a row up by name prefix. Instance helpers split CategoryName,
 * which may hold two parts joined by "||", into those parts. Each static helper takes its
 * connection from Database.DBConnection, except UpdateAllRecords, which uses the connection the
 * caller passes in.
 */
using SQLite.Net;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;

namespace DrugInteractionApp.DAL
{
    [Table("CategoryInfo")]
    public class CategoryInfo
    {
        /// <summary>
        /// Must match the Table attribute, so that queries built from TableName use the mapped
        /// table.
        /// </summary>
        private const string tableName = "CategoryInfo";

        public static string TableName
        {
            get { return tableName; }
        }

        /// <summary>
        /// SQLite fills this key on insert. UpdateAllRecords leaves it out of its column list, so
        /// each copied row gets a new value.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int CategoryModelId { get; set; }

        /// <summary>
        /// This is always a Foreign Key
        /// </summary>
        [Indexed]
        public int DataSubsetId { get; set; }

        public int CategoryId { get; set; }

        public string CategoryName { get; set; }

        public int CompanyId { get; set; }

        public int ItemCategoryId { get; set; }

        public int ContentId { get; set; }

        public int TherapeuticId { get; set; }

        public int DrugCategoryId { get; set; }

        public int GenericCount { get; set; }

        /// <summary>
        /// The true argument asks SQLite.Net to wrap all inserts in one transaction, so a failing
        /// row leaves none of the list stored. Exceptions are rethrown unchanged.
        /// </summary>
        public static void InsertAllSync(List<CategoryInfo> allCategories)
        {
            try
            {
                using (var dbConnection = Database.DBConnection) dbConnection.InsertAll(allCategories, true);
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

        /// <summary>
        /// Appends rows from GetSearchables, GenericMiscellaneous and Brand in that order and logs
        /// after each step. Nothing here clears the table first, so calling it twice adds the same
        /// rows again. Each statement runs on its own, so a failure in a later step keeps the
        /// earlier rows. Errors are logged with their stack trace and rethrown.
        /// </summary>
        public static void UpdateAllRecords(SQLiteConnection dbConnection)
        {
            try
            {
                // SELECT * fills the nine listed columns by position, so each source must yield
                // exactly nine columns in this order.
                string query = string.Format("INSERT INTO CategoryInfo (DataSubsetId, CategoryId, CategoryName, CompanyId, ItemCategoryId, ContentId, TherapeuticId, DrugCategoryId, GenericCount) SELECT * FROM GetSearchables;");
                dbConnection.Execute(query);
                ConsoleLogger.Output.Info("Searchables inserted to CategoryInfo", "CynoTo");

                query = string.Format("INSERT INTO CategoryInfo (DataSubsetId, CategoryId, CategoryName, CompanyId, ItemCategoryId, ContentId, TherapeuticId, DrugCategoryId, GenericCount) SELECT * FROM GenericMiscellaneous;");
                dbConnection.Execute(query);
                ConsoleLogger.Output.Info("GenericMiscellaneous inserted to CategoryInfo", "CynoTo");

                query = string.Format("INSERT INTO CategoryInfo (DataSubsetId, CategoryId, CategoryName, CompanyId, ItemCategoryId, ContentId, TherapeuticId, DrugCategoryId, GenericCount) SELECT * FROM Brand;");
                dbConnection.Execute(query);
                ConsoleLogger.Output.Info("Brands inserted to CategoryInfo", "CynoTo");
                ConsoleLogger.Output.Info("CategoryInfo Updated.", "CynoTo");
            }
            catch (SQLiteException ex)
            {
                ConsoleLogger.Output.Info("CategoryInfo : " + ex.Message + "\n" + ex.StackTrace, "CynoTo");
                throw;
            }
            catch (Exception ex)
            {
                ConsoleLogger.Output.Info("CategoryInfo : " + ex.Message + "\n" + ex.StackTrace, "CynoTo");
                throw;
            }
        }

        /// <summary>
        /// Binds the argument as a parameter and appends %, so "Abc" matches any name starting with
        /// "Abc", such as "Abc || Xyz". The first row SQLite returns is used. With no match the
        /// result is a new CategoryInfo with zero ids and a null name, never null itself.
        /// </summary>
        public static CategoryInfo GetByName(string nameWithCompany)
        {
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    string query = string.Format("SELECT * FROM {0} WHERE CategoryName LIKE ?;", TableName);
                    var oneItem = dbConnection.Query<CategoryInfo>(query, nameWithCompany + "%");
                    return oneItem != null && oneItem.Count > 0 ? oneItem[0] : new CategoryInfo();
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

        /// <summary>
        /// Returns the trimmed text before the first "||", but only for a non-empty name whose
        /// CategoryId is below 1000000; otherwise it returns "". For "Abc || Xyz", IndexOf gives 4
        /// and Substring(0, 4) trims to "Abc".
        /// </summary>
        public string ExtractBrandName()
        {
            if ((CategoryName != null && CategoryName != "") && CategoryId < 1000000)
            {
                int lastIndex = CategoryName.IndexOf("||");
                return CategoryName.Substring(0, lastIndex).Trim();
            }
            return "";
        }

        /// <summary>
        /// Returns "" when the name is null or has no "||". For "Abc || Xyz" (length 10), IndexOf
        /// gives 4, the start moves to 6, and Substring(6, 4) gives " Xyz", which trims to "Xyz".
        /// </summary>
        public string ExtractCompanyName()
        {
            string companyName = "";
            int lastIndex = CategoryName != null ? CategoryName.IndexOf("||") : -1;
            if (lastIndex != -1)
            {
                // Skips the "||" itself; the trailing Trim removes any padding around it, as in
                // " || ".
                lastIndex = lastIndex + 2;
                companyName = CategoryName.Substring(lastIndex, CategoryName.Length - lastIndex).Trim();
            }
            return companyName;
        }
    }
}
