/*
 * Maps the PrescriptionType table, where each type has a name, a sequence and a colour, and
 * bulk-inserts its rows. Prescription.GetPrescriptionInfo joins this table to order entries by
 * TypeSequence and to return TypeName and TypeColour with each text.
 */
using System;
using System.Collections.Generic;
using SQLite.Net.Attributes;
using SQLite.Net;

namespace DrugInteractionApp.DAL
{
    [Table("PrescriptionType")]
    public class PrescriptionType
    {
        private const String TABLE_NAME = "PrescriptionType";
        public static String TableName { get { return TABLE_NAME; } }
        [Indexed]
        public Int32 PrescriptionTypeId { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// This is the sort key used by GetPrescriptionInfo, so changing it changes the display
        /// order.
        /// </summary>
        public Int32 TypeSequence { get; set; }
        public Int32 TypeColour { get; set; }
        /// <summary>
        /// Returns the number of rows inserted and closes the connection on both success and
        /// failure, rethrowing any error.
        /// </summary>
        public static Int32 InsertAll(List<PrescriptionType> presccriptionType)
        {
            using (var dBConnection = Database.DBConnection)
            {
                try
                {
                    Int32 rowsInserted = dBConnection.InsertAll(presccriptionType);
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
