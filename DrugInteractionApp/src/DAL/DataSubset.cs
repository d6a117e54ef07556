using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net.Attributes;

namespace DrugInteractionApp.DAL
{
    /// <summary>
    /// Maps one data subset row. The subset id set here appears in ItemPrice, BrandGeneric and the
    /// views, which filter by subset.
    /// </summary>
    [SQLite.Net.Attributes.Table("DataSubset")]
    public class DataSubset
    {
        #region Member declaration

        const String _TABLE_NAME = "DataSubset";

        #endregion // Variable declarations


        #region Properties  

        /// <summary>
        /// Gets Table Name
        /// </summary>
        public String TableName
        {
            // Instance property, so reading it needs a DataSubset object. The value matches the
            // Table attribute name.
            get { return _TABLE_NAME; }
        }

        /// <summary>
        /// Gets or sets the DataSubset ID
        /// </summary>
        public Int32 DataSubsetId { get; set; }

        /// <summary>
        /// Gets or sets the DataSetID
        /// </summary>
        [Indexed]
        public Int32 DataSetId { get; set; }

        /// <summary>
        /// Gets or sets Data Subset Name
        /// </summary>
        public String DataSubsetName { get; set; }

        /// <summary>
        /// Gets or Sets Data subset currency
        /// </summary>
        public String DataSubsetCurrency { get; set; }

        /// <summary>
        /// Gets or sets DateLastUpdated
        /// </summary>
        public DateTime DateLastUpdated { get; set; }

        /// <summary>
        /// Gets or sets date published dataset
        /// </summary>
        public DateTime DatePublished { get; set; }

        /// <summary>
        /// Gets or sets remarks for the data subset
        /// </summary>
        public String Remarks { get; set; }

        /// <summary>
        /// If true, the status of the data subset if disabled
        /// </summary>
        public Boolean isDisabled { get; set; }

        /// <summary>
        /// Created Date of the data subset
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Modifed date of the data subset
        /// </summary>
        public DateTime DateModified { get; set; }
        #endregion // Get/Set Properties

        #region Methods
        /// <summary>
        /// Opens its own connection, so these inserts are not part of any transaction in
        /// Database.UpdateDatabase. Returns the number of rows inserted.
        /// </summary>
        public static Int32 InsertAll(List<DataSubset> datdaSubsets)
        {
            using (SQLite.Net.SQLiteConnection conn = Database.DBConnection)
            {
                try
                {
                    Int32 result = conn.InsertAll(datdaSubsets);
                    conn.Close();
                    return result;
                }
                catch (SQLite.Net.SQLiteException)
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

        /// <summary>
        /// Returns an empty list, never null, when the table has no rows.
        /// </summary>
        public static List<DataSubset> GetAll()
        {
            using (SQLite.Net.SQLiteConnection conn = Database.DBConnection)
            {
                List<DataSubset> result = new List<DataSubset>();
                try
                {
                    List<DataSubset> subsets = conn.Table<DataSubset>().ToList();
                    result = subsets ?? result;
                    conn.Close();
                }
                catch (SQLite.Net.SQLiteException)
                {
                    conn.Close();
                    throw;
                }
                catch (Exception)
                {
                    conn.Close();
                    throw;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns null when no subset has this id. The new object created at the start is replaced
        /// by the query result.
        /// </summary>
        public static DataSubset Get(int dataSubsetId)
        {
            using (SQLite.Net.SQLiteConnection conn = Database.DBConnection)
            {
                DataSubset result = new DataSubset();
                try
                {
                    result = conn.Table<DataSubset>().FirstOrDefault(x => x.DataSubsetId == dataSubsetId);
                    conn.Close();
                }
                catch (SQLite.Net.SQLiteException)
                {
                    conn.Close();
                    throw;
                }
                catch (Exception)
                {
                    conn.Close();
                    throw;
                }
                return result;
            }
        }
        #endregion // Methods
    }
}
