/*
 * Saves and restores a list of State rows, each pairing a DrugID with a marked flag and a Parent
 * value. GetState reads the whole table and always returns a list, which is empty when the table
 * has no rows. Insert replaces the entire table with the given list inside a transaction, so to
 * keep a row, the caller must include it in every save. GetStateAsync runs GetState on a task so
 * the caller does not block.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite.Net.Attributes;
using SQLite.Net;

#endregion

namespace DrugInteractionApp.DAL
{
    [Table("State")]
    internal class State
    {
        private static String _tableName = "State";

        
        [Indexed]
        public int DrugID { get; set; }
        public bool IsMarked { get; set; }
        public int Parent { get; set; }

        public static Task<List<State>> GetStateAsync()
        {
            // The task is created cold and started at once, so the read runs on the current task
            // scheduler instead of on the caller's thread.
            Task<List<State>> loadState = new Task<List<State>>(() => GetState());
            loadState.Start();
            return loadState;
        }

        public static List<State> GetState()
        {
            using (var dbConnection = Database.DBConnection)
            {
                try
                {
                    var dbState = dbConnection.Table<DAL.State>().ToList<DAL.State>();
                    // Returns the rows read, or a fresh empty list, so callers never receive null
                    // from here.
                    if (dbState != null && dbState.Count > 0)
                    {
                        return dbState;
                    }

                    return new List<State>();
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
        /// Sets a save point, deletes all existing rows, inserts the given ones, then commits. A
        /// null or empty list therefore leaves the table empty.
        /// </summary>
        public static FuncResult Insert(List<State> state)
        {
            FuncResult result = new FuncResult();
            using (var dbConnection = Database.DBConnection)
            {
                dbConnection.SaveTransactionPoint();
                try
                {
                    var dbState = dbConnection.Table<DAL.State>().ToList<DAL.State>();
                    // The delete runs only when rows exist, so saving into an empty table skips
                    // it.
                    if (dbState != null && dbState.Count > 0)
                    {
                        dbConnection.DeleteAll<DAL.State>();
                    }

                    if (state != null && state.Count > 0)
                    {
                        dbConnection.InsertAll(state);
                    }
                    dbConnection.Commit();
                    result.Success();
                    return result;
                }
                catch (SQLiteException sqlEx)
                {
                    // Rolls back so that a failed insert does not leave the table already cleared.
                    // The exception then propagates to the caller.
                    dbConnection.Rollback();
                    result.Failure("Database Error Ocurred.");
                    throw;
                }
                catch (Exception ex)
                {
                    dbConnection.Rollback();
                    result.Failure("Error Ocurred while saving state.");
                    throw;
                }
            }
        }
    }
}
