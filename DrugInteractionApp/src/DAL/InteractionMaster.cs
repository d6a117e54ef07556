/*
 * Maps the InteractionMaster table, whose rows supply the text for the severity, effect,
 * mechanism, management and reference fields of interactions. GetInteractionsByGenericsSync reads
 * Interaction rows between a set of generics and passes them to SetReferredFields. That method
 * swaps any of five text fields holding a numeric id for the matching InteractionMaster text. Each
 * resolved row is then copied into a new InteractionMaster. The Ignore properties carry the
 * generic pair on those result objects without being stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net.Attributes;
using SQLite.Net;


namespace DrugInteractionApp.DAL
{
    [Table("InteractionMaster")]
    public class InteractionMaster
    {
        private static string _tableName = "InteractionMaster";
        public static string TableName { get { return _tableName; } }
        
        /// <summary>
        /// This is always a Foreign Key
        /// </summary>
        [Indexed]
        public int InteractionMasterId { get; set; }
        public string Severity { get; set; }
        public string Effect { get; set; }
        public string Mechanism { get; set; }
        public string Management { get; set; }
        public string BookReference { get; set; }
        public string AdditionalInfo { get; set; }

        [Ignore]
        public int FirstGeneric { get; set; }
        [Ignore]
        public int SecondGeneric { get; set; }
        [Ignore]
        public List<int> AssociatedFirstGenerics { get; set; }
        [Ignore]
        public List<int> AssociatedSecondGenerics { get; set; }


        /// <summary>
        /// Returns an empty list for null or empty input before touching the database. Both
        /// generics of a row must be in the set. For [3, 7] the list becomes "3,7" and matches rows
        /// pairing 3 with 7, 7 with 3, or a listed generic with itself. The ids are ints and are
        /// formatted straight into the SQL. On an exception the connection is closed before
        /// rethrowing.
        /// </summary>
        public static List<InteractionMaster> GetInteractionsByGenericsSync(List<int> allReferredGenIDs)
        {
            if (allReferredGenIDs == null || allReferredGenIDs.Count < 1)
                return new List<InteractionMaster>();

            var joinedGenericIds = string.Join(",", allReferredGenIDs);
            SQLiteConnection dbConnection = Database.DBConnection;
            try
            {
                string query = string.Format("SELECT * FROM Interaction WHERE FirstGeneric IN ({0}) AND SecondGeneric IN ({0})", joinedGenericIds);

              List<InteractionModel> allInteractions = dbConnection.Query<InteractionModel>(query);
              if (allInteractions == null ||allInteractions.Count == 0)
                        return  new List<InteractionMaster>();
              // Must run before the projection below, which copies the already resolved text.
              // AdditionalInfo is copied as stored, because it is not among the resolved fields.
              SetReferredFields(dbConnection, allInteractions);
              return allInteractions.Select(interact => new InteractionMaster
              {
                            InteractionMasterId = interact.InteractionMasterId,
                            FirstGeneric = interact.FirstGeneric,
                            SecondGeneric = interact.SecondGeneric,
                            Severity = interact.Severity,
                            Effect = interact.Effect,
                            Management = interact.Management,
                            Mechanism = interact.Mechanism,
                            BookReference= interact.BookReference,
                            AdditionalInfo = interact.AdditionalInfo
              }).ToList();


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

        /// <summary>
        /// Works in two passes over the same list. The first gathers the distinct ids that parse
        /// from Severity, Effect, Mechanism, Management and BookReference; text that is not an
        /// integer is left as is. One IN query then loads those ids. The second pass overwrites
        /// each numeric field with the same-named field of the master row with that id, or with ""
        /// when no such row exists. For example, Effect "42" becomes the Effect of master row 42.
        /// Nothing is queried when no field parses.
        /// </summary>
        private static void SetReferredFields(SQLiteConnection dbConnection, List<InteractionModel> allInteractions)
        {            
            var referreds = new List<int>();
            foreach (var interaction in allInteractions)
            {
                int referredId;
                if (Int32.TryParse(interaction.Severity, out referredId) && !referreds.Contains(referredId)) 
                {
                    referreds.Add(referredId);
                }
                  
                if (Int32.TryParse(interaction.Effect, out referredId) && !referreds.Contains(referredId))
                {
                    referreds.Add(referredId);
                }
                if (Int32.TryParse(interaction.Mechanism, out referredId) && !referreds.Contains(referredId))
                {
                    referreds.Add(referredId);
                }
                if (Int32.TryParse(interaction.Management, out referredId) && !referreds.Contains(referredId))
                {
                    referreds.Add(referredId);
                }
                if (Int32.TryParse(interaction.BookReference, out referredId) && !referreds.Contains(referredId))
                {
                    referreds.Add(referredId);
                }

            }

            if (referreds.Count > 0)
            {
                // Builds the key column name from TableName, which gives InteractionMasterId.
                string query = string.Format("SELECT * FROM {0} WHERE {0}Id IN ({1})", TableName, string.Join(",", referreds.ToArray()));
                var allInteractionMasters = dbConnection.Query<InteractionMaster>(query);

                if (allInteractionMasters != null)
                {
                    foreach (var interaction in allInteractions)
                    {
                        int referredId;

                        if (Int32.TryParse(interaction.Severity, out referredId))
                        {
                            var master = allInteractionMasters.FirstOrDefault(x => x.InteractionMasterId == referredId);
                            interaction.Severity = (master != null) ? master.Severity : "";
                        }
                            
                        if (Int32.TryParse(interaction.Effect, out referredId))
                        {
                            var master = allInteractionMasters.FirstOrDefault(x => x.InteractionMasterId == referredId);
                            interaction.Effect = (master != null) ? master.Effect : "";
                        }
                        if (Int32.TryParse(interaction.Mechanism, out referredId))
                        {
                            var master = allInteractionMasters.FirstOrDefault(x => x.InteractionMasterId == referredId);
                            interaction.Mechanism = (master != null) ? master.Mechanism : "";
                        }
                        if (Int32.TryParse(interaction.Management, out referredId))
                        {
                            var master = allInteractionMasters.FirstOrDefault(x => x.InteractionMasterId == referredId);
                            interaction.Management = (master != null) ? master.Management : "";
                        }
                        if (Int32.TryParse(interaction.BookReference, out referredId))
                        {
                            var master = allInteractionMasters.FirstOrDefault(x => x.InteractionMasterId == referredId);
                            interaction.BookReference = (master != null) ? master.BookReference : "";
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Inserts this row and returns the row count the library reports; the Ignore properties
        /// are not written. The connection is closed here only if the insert throws.
        /// </summary>
        public int InsertSync()
        {
            SQLiteConnection dbConnection = Database.DBConnection;

            try
            {
                return dbConnection.Insert(this);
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
}
