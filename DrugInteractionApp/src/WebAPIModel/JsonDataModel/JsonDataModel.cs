/*
 * The root object the whole downloaded dataset is deserialized into before it goes to the database
 * update. Each collection is a settable list that stays null, not empty, when its key is missing
 * from the JSON, so code reading it must check for null. Scalar settings likewise fall back to
 * null or 0.
 */
using System.Collections.Generic;
using DrugInteractionApp.WebAPIModel.JsonDataModel;

namespace DrugInteractionApp.WebAPIModel.JsonDataModel
{
    public class JsonDataModel
    {
        public List<ItemSet> Items { set; get; }
        public List<CategorySet> Categories { set; get; }
        public List<ItemPriceSet> ItemPrices { set; get; }
        public List<PrescriptionSet> Prescriptions { set; get; }
        public List<BrandGenericSet> BrandGenerics { set; get; }
        public List<ItemCategorySet> ItemCategories { set; get; }
        public List<PrescriptionTypeModel> PrescriptionTypes { get; set; }
        public List<AdBrandSet> AdBrands { get; set; }
        public List<DataSubsetModel> DataSubsets { get; set; }

        public List<InteractionMasterSet> InteractionMasters { set; get; }
        public List<InteractionDetailSet> InteractionDetails { set; get; }

        public string StartupMessage { get; set; }

        public string FreeDataMessage { get; set; }

        /// <summary>
        /// A missing key leaves this at 0.
        /// </summary>
        public int UpdateCheckInterval { get; set; }

        public string InteractionAdditionalInfo { get; set; }
    }
}
