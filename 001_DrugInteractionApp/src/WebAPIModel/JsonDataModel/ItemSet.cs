namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    /// <summary>
    /// Item record from the dataset; property names must match the JSON keys for deserialization to
    /// fill them.
    /// </summary>
    public class ItemSet
    {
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

        public int ProductStatus
        {
            get;
            set;
        }
    }
}
