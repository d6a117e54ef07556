namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    /// <summary>
    /// Prescription row tying a brand to a prescription type with a free-text dose.
    /// </summary>
    public class PrescriptionSet
    {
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
