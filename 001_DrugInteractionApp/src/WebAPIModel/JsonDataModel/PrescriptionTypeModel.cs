namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    /// <summary>
    /// Unlike ItemCategorySet, the order fields here are non-nullable ints and become zero when
    /// absent.
    /// </summary>
    public class PrescriptionTypeModel
    {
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
