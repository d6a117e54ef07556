/*
 * Stores recently viewed drugs in the Recent table, one row per drug id, each stamped with the
 * time it was added. Insert sets the timestamp and writes this instance inside a transaction,
 * GetAll reads every row, and RemoveRecentDrug deletes this instance by its key. On errors, each
 * method closes the connection and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net.Attributes;
using SQLite.Net;

namespace DrugInteractionApp.DAL
{
    [Table("Recent")]

    public class Recent
    {

        private static String _tableName = "Recent";

        [Column("RecentTimeStamp")]
        public DateTime RecentTimeStamp { get; set; }
        /// <summary>
        /// The property RecentDrugsId is stored in the column RecentDrugId. Because it is the
        /// primary key, a drug can appear only once in the table.
        /// </summary>
        [Column("RecentDrugId")]
        [PrimaryKey]
        public int RecentDrugsId { get; set; }

        /// <summary>
        /// Overwrites RecentTimeStamp with the current local time, then inserts this row. Inserting
        /// an id that already exists fails the primary key check, and the resulting SQLiteException
        /// is rethrown after the connection is closed.
        /// </summary>
        public int Insert()
        {
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    dbConnection.BeginTransaction();
                    RecentTimeStamp = DateTime.Now;
                    var insertedRows = dbConnection.Insert(this);
                    dbConnection.Commit();
                    return insertedRows;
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
        /// An instance method that does not use the instance's own values. It returns every row,
        /// and no order is requested.
        /// </summary>
        public List<Recent> GetAll()
        {
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    return dbConnection.Table<Recent>().ToList<Recent>();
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
        /// Delete finds the row by its primary key, so only RecentDrugsId needs to be set on the
        /// instance.
        /// </summary>
        public void RemoveRecentDrug()
        {
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    dbConnection.Delete(this);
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
    }
}
