/*
 * A Json.NET target for a prescription row. The one-letter and named properties are filled
 * independently, each only from a JSON key that matches its own name.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class PrescriptionSet
    {
        // The dataset's short keys, as DataUpdateManager reads them.
        public int a { get; set; } // PrescriptionId
        public int b { get; set; } // ItemCategoryId
        public int c { get; set; } // PrescriptionTypeId
        public string d { get; set; } // PrescriptionText

        public int PrescriptionId
        {
            get;
            set;
        }

        public int BrandId
        {
            get;
            set;
        }

        public int PrescriptionTypeId
        {
            get;
            set;
        }

        public string Dose
        {
            get;
            set;
        }
    }
}
