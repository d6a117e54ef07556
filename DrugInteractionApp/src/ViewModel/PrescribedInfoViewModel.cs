/*
 * Builds the detail view for a drug content from an ItemCategory row, waiting until the drug list
 * is loaded, and lists the brands that share that content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.ViewModel
{
    public class PrescribedInfoViewModel : DetailViewModel
    {
        public List<DrugViewModel> Brands
        {
            get
            {
                // Recomputed from DrugViewModel.AllDrugs on every read.
                var brands = DrugViewModel.AllDrugs
                    .Where(x => x.ContentTitleId == this.ContentId);
                return brands != null ? brands.ToList() : new List<DrugViewModel>();
            }
        }


        protected static PrescribedInfoViewModel GetPrescriptionInfo(ItemCategory itemCategory, string name = "")
        {
            try
            {
                var model = new PrescribedInfoViewModel();

                while (!DrugViewModel.IsDataLoaded)
                    ;

                model.Type = DetailType.PrescribedInfo;
                // ContentId must have a value here. It is set before Title because reading Content
                // resolves and caches the name from ContentId.
                model.ContentId = itemCategory.ContentId.Value;
                model.Title = model.Content;
                // A null drug category becomes 0, which DrugCategory shows as an empty name.
                model.DrugCategoryId = itemCategory.DrugCategoryId != null ? (int)itemCategory.DrugCategoryId : 0;
                model.ItemCategoryId = itemCategory.ItemCategoryId;
                model.TherapeuticCategoryId = itemCategory.TherapeuticId;

                // Dosage comes from the item category as a whole rather than from a single brand.
                var dosageWithStengths = Item.GetDosageStrength(model.ItemCategoryId);
                dosageWithStengths = dosageWithStengths != null ? dosageWithStengths : new List<DosageWithStrengthModel>();
                model.SetDosageDetail(dosageWithStengths);

                model.SetPrescription();
                return model;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
