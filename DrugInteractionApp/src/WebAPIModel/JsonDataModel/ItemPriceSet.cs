/*
 * A Json.NET target for an item-price row, holding one-letter and named properties side by side.
 * The decimal? properties stay null rather than 0 when a key is missing or null. As decimals they
 * keep the exact digits given in the JSON, so 12.35 stays 12.35 rather than a binary
 * approximation.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class ItemPriceSet
    {
        // The dataset's short keys, as DataUpdateManager reads them.
        public int a { get; set; } // ItemPriceId
        public int b { get; set; } // ItemId
        public decimal? c { get; set; } // TradePrice
        public decimal? d { get; set; } // RetailPrice
        public decimal? e { get; set; } // InPatientPrice
        public bool f { get; set; } // AutoUpdatePrice
        public int g { get; set; } // DataSubsetId

        public int ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// An int, unlike the decimal? PriceTo beside it, so its JSON value must be a whole number.
        /// </summary>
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
