/*
 * Response payload that groups lists of DAL rows, such as items, categories, prices,
 * prescriptions, brand-generic links, interaction masters and details, and ad brands, with message
 * texts and an update check interval.
 */
using System.Collections.Generic;

namespace DrugInteractionApp.Models
{
    public class InteractsResponseModel
    {
        /// <summary>
        /// Every list is a plain auto-property without an initializer, so any list the payload
        /// leaves out stays null.
        /// </summary>
        public List<DrugInteractionApp.DAL.Item> Items { get; set; }

        public List<DrugInteractionApp.DAL.Category> Categories { get; set; }

        public List<DrugInteractionApp.DAL.ItemPrice> ItemPrices { get; set; }

        public List<DrugInteractionApp.DAL.Prescription> Prescriptions { get; set; }

        public List<DrugInteractionApp.DAL.BrandGeneric> BrandGenerics { get; set; }

        public List<DrugInteractionApp.DAL.ItemCategory> ItemCategories { get; set; }

        public List<DrugInteractionApp.DAL.PrescriptionType> PrescriptionTypes { get; set; }

        public List<DrugInteractionApp.DAL.DataSubset> DataSubsets { get; set; }

        public List<DrugInteractionApp.DAL.InteractionMaster> InteractionMasters { get; set; }

        public List<DrugInteractionApp.DAL.InteractionDetail> InteractionDetails { get; set; }

        public string Message { get; set; }

        public string FreeDataMessage { get; set; }

        public int UpdateCheckInterval { get; set; }

        public string InteractionAdditionalInfo { get; set; }

        public List<DrugInteractionApp.DAL.AdBrand> AdBrands { get; set; }
    }
}
