/*
 * A Json.NET target for a prescription-type row, with one-letter and named properties side by
 * side. All of them are ints except two strings, so missing keys yield 0 or null.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class PrescriptionTypeModel
    {
        // The dataset's short keys, as DataUpdateManager reads them.
        public int a { get; set; } // PrescriptionTypeId
        public string b { get; set; } // TypeName
        public int c { get; set; } // TypeSequence
        public int d { get; set; } // TypeColour

        public int Id
        {
            get;
            set;
        }

        public string PrescriptionTypeDescription
        {
            get;
            set;
        }

        public int OrderID
        {
            get;
            set;
        }

        public int SubOrderID
        {
            get;
            set;
        }
    }
}
