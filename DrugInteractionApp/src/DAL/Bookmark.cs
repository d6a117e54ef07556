/*
 * Keeps bookmarked brands as rows of a SQLite table keyed by brand id. Each operation opens its
 * own connection from Database.DBConnection inside a using block, so no connection is shared
 * between calls. On any exception the connection is closed before the original exception is
 * rethrown unchanged. Inserting runs inside a transaction and reports the affected row count,
 * reading flattens the stored rows into plain brand ids, and deleting matches on the calling
 * instance's key.
 */
using SQLite.Net;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrugInteractionApp.DAL
{
    [Table("Bookmark")]
    public class Bookmark
    {
        private static string _tableName = "Bookmark";

        /// <summary>
        /// BrandId is the key, so bookmarking the same brand twice makes the insert fail.
        /// </summary>
        [PrimaryKey, Column("BrandId")]
        public int BrandId { get; set; }

        /// <summary>
        /// Inserts Bookmark
        /// Returns number of rows affected
        /// </summary>
        public int Insert()
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    // The transaction is committed right after the single insert; if the insert
                    // throws, for example on a duplicate BrandId, Commit is skipped and the
                    // exception leaves after the connection is closed.
                    conn.BeginTransaction();
                    var result = conn.Insert(this);
                    conn.Commit();
                    return result;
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
        /// <summary>
        /// Returns the bookmarked brand ids, or an empty list when none are saved.
        /// </summary>
        public List<int> GetAll()
        {
            using (var conn = Database.DBConnection)
            {
                try
                {
                    // Loads every row into memory; an empty table yields an empty list, so GetAll
                    // returns an empty id list rather than null.
                    List<Bookmark> qureyResults = conn.Table<Bookmark>().ToList();

                    List<int> Results = new List<int>();
                    foreach (Bookmark bookmark in qureyResults)
                    {
                        Results.Add(bookmark.BrandId);
                    }

                    return Results;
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
        /// <summary>
        /// Deletes the row with this instance's BrandId.
        /// </summary>
        public void RemoveBookmark()
        {
            using (var conn = Database.DBConnection)
            {
                try
                {

                    // The row is matched on the primary key, so only this instance's BrandId
                    // decides which bookmark is removed.
                    conn.Delete(this);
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
    }






    class BookmarkDetail
    {
        private static string _tableName = "BookmarkDetail";
        public int BookmarkID { get; set; }
        public int CategoryId { get; set; }
    }

}
