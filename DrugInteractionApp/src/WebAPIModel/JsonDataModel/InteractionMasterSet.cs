/*
 * A Json.NET target for one row of the interaction-master collection. It carries one-letter
 * properties beside descriptive ones, and the two sets are filled independently: each property
 * gets a value only from a JSON key that matches its own name, ignoring case, and otherwise keeps
 * its default of 0 or null.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class InteractionMasterSet
    {
        // The dataset's short keys, as DataUpdateManager reads them.
        public int a { get; set; } // InteractionMasterId
        public string b { get; set; } // Severity
        public string c { get; set; } // Effect
        public string d { get; set; } // Mechanism
        public string e { get; set; } // Management
        public string f { get; set; } // BookReference
        public string g { get; set; } // AdditionalInfo

        /// <summary>
        /// Not linked to the one-letter int property; a payload that uses only short keys leaves
        /// this at 0.
        /// </summary>
        public int InteractionMasterId
        {
            get;
            set;
        }

        public string InteractionTitle
        {
            get;
            set;
        }

        public string Advice1
        {
            get;
            set;
        }
        public string Advice2
        {
            get;
            set;
        }

        public string InteractionDetailInfo
        {
            get;
            set;
        }

        public string FDAInfo
        {
            get;
            set;
        }

        public string OtherInfo
        {
            get;
            set;
        }
    }
}
