/*
 * Maps the InteractionDetail table, which links a generic ID to an interaction master record with
 * a group flag, and inserts rows singly or in bulk. Insert runs InsertSync on a started task.
 * InsertAllSync writes a whole list in one transaction inside a using block, and an empty list
 * writes nothing.
 */
#region

using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

#endregion

namespace DrugInteractionApp.DAL
{
    [Table("InteractionDetail")]
    public class InteractionDetail
    {
        private static string _tableName = "InteractionDetail";

        public static string TableName
        {
            get { return _tableName; }
        }

        public int InteractionDetailId { get; set; }
        [Indexed]
        public int GenericId { get; set; }
        [Indexed]
        public int InteractionMasterId { get; set; }
        public bool InteractionGroup { get; set; }

        public Task Insert()
        {
            var task = new Task(InsertSync);
            task.Start();
            return task;
        }

        /// <summary>
        /// The connection is not in a using block. This method closes it only when the insert
        /// throws and leaves it open after a successful insert.
        /// </summary>
        public void InsertSync()
        {
            SQLite.Net.SQLiteConnection db = Database.DBConnection;
            try
            {
                db.Insert(this);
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

        public static void InsertAllSync(List<InteractionDetail> detailsToInsert)
        {
            try
            {

                using (SQLite.Net.SQLiteConnection db = Database.DBConnection)
                {
                    db.InsertAll(detailsToInsert, true);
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
    }
}
