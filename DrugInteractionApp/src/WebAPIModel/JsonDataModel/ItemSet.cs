/*
 * A Json.NET target for one item row, with ten one-letter properties, a to j, beside named ones.
 * Only properties whose names match JSON keys, ignoring case, receive values; the rest keep their
 * defaults, 0 for ints and null for strings. Both sets live on the same object without either
 * being derived from the other.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class ItemSet
    {
        // The dataset's short keys, as DataUpdateManager reads them.
        public int a { get; set; } // ItemId
        public int b { get; set; } // CompanyId
        public int c { get; set; } // BrandId
        public string d { get; set; } // BrandExtension
        public string e { get; set; } // RegistrationNumber
        public string f { get; set; } // DosageForm
        public string g { get; set; } // DosageFormExtension
        public string h { get; set; } // Strength
        public string i { get; set; } // PackSize
        public int j { get; set; } // ItemCategoryId

        public int ItemId
        {
            get;
            set;
        }
        public int BrandId
        {
            get;
            set;
        }
        public int DoseId
        {
            get;
            set;
        }
        public string Manufacturer
        {
            get;
            set;
        }

        public string Indication
        {
            get;
            set;
        }

        public string Contraindication
        {
            get;
            set;
        }

        public string SideEffects
        {
            get;
            set;
        }

        /// <summary>
        /// Held as a plain string; nothing in this class parses it.
        /// </summary>
        public string Pictures
        {
            get;
            set;
        }

        public string URL
        {
            get;
            set;
        }

        /// <summary>
        /// A plain int with no range check here; a missing key leaves it 0.
        /// </summary>
        public int ProductStatus
        {
            get;
            set;
        }
    }
}
