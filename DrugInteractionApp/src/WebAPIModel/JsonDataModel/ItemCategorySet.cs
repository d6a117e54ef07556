/*
 * A Json.NET target for an item-category row, with one-letter properties beside named ones. The
 * nullable ints stay null when their key is missing or null, while the plain int and bool
 * properties fall back to 0 and false.
 */
namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class ItemCategorySet
    {
        // The dataset's short keys, as DataUpdateManager reads them.
        public int a { get; set; } // ItemCategoryId
        public int b { get; set; } // TherapeuticId
        public int? c { get; set; } // ContentId
        public int? d { get; set; } // DrugCategoryId
        public bool e { get; set; } // IsBrandwise

        public int ItemId
        {
            get;
            set;
        }

        public int CategoryId
        {
            get;
            set;
        }

        public int? OrderID
        {
            get;
            set;
        }

        public int? SubOrderID
        {
            get;
            set;
        }

        public bool IsNew
        {
            get;
            set;
        }
    }
}
