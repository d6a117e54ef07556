namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    /// <summary>
    /// Links an item to a category; the order fields are nullable, so a missing key deserializes to
    /// null rather than zero.
    /// </summary>
    public class ItemCategorySet
    {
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
