namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    /// <summary>
    /// Price row for an item. PriceFrom is an int while PriceTo and Price are nullable decimals, so
    /// only PriceFrom defaults to zero when absent.
    /// </summary>
    public class ItemPriceSet
    {
        public int ItemId
        {
            get;
            set;
        }

        public int PriceFrom
        {
            get;
            set;
        }

        public decimal? PriceTo
        {
            get;
            set;
        }

        public decimal? Price
        {
            get;
            set;
        }

        public decimal? ChangedPrice
        {
            get;
            set;
        }

        public bool IsNew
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
