namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    /// <summary>
    /// One interaction record from the downloaded dataset, deserialized by Newtonsoft.Json by
    /// matching property names to the JSON keys.
    /// </summary>
    public class InteractionMasterSet
    {
        public int InteractionMasterId
        {
            get;
            set;
        }

        public string InteractionTitle
        {
            get;
            set;
        }

        public string Advice1
        {
            get;
            set;
        }
        public string Advice2
        {
            get;
            set;
        }

        public string InteractionDetailInfo
        {
            get;
            set;
        }

        public string FDAInfo
        {
            get;
            set;
        }

        public string OtherInfo
        {
            get;
            set;
        }
    }
}
