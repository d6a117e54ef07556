/*
 * Builds the detail view of one brand. GetBrandInfo finds the drug among the loaded
 * DrugViewModel.AllDrugs, copies its ids into the model, and fills dosage and prescription text
 * through the DetailViewModel helpers. The alternative lists and the price list are computed on
 * first read from those ids and then kept, so the ids must be set before any of them is read.
 * Later id changes do not refresh them.
 */
using DrugInteractionApp.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrugInteractionApp.ViewModel
{
    public class BrandInfoViewModel : DetailViewModel
    {
        private List<DrugViewModel> contentAlternatives = null;
        private List<DrugViewModel> drugCategoryAlternatives = null;
        private List<DrugViewModel> therapeuticAlternatives = null;
        private List<PriceViewModel> prices = null;

        #region Contructor

        public string CompanyName { get; set; }
        public int CompanyId { get; set; }
        public int BrandId { get; set; }
        /// <summary>
        /// Public, unlike the base constructor, which creates the empty prescription lists.
        /// </summary>
        public BrandInfoViewModel() { }

        #endregion

        #region sub class
        public List<DrugViewModel> ContentAlternatives
        {
            get
            {
                // Lists other drugs with the same content. For brand 12 of company 3, drug 12 of
                // company 5 is kept, but drug 12 of company 3, the brand itself, is left out. A
                // ContentId of 0 yields an empty list.
                if (contentAlternatives == null)
                {
                    contentAlternatives = this.ContentId == 0 ? new List<DrugViewModel>() : DrugViewModel.AllDrugs
                       .Where(x => (x.ContentTitleId == this.ContentId && !(this.BrandId == x.DrugId && this.CompanyId == x.CompanyId)))
                       .ToList();
                }
                return contentAlternatives;
            }
            // Assigned values are ignored; these lists are only produced by the getters.
            set { }
        }

        public List<DrugViewModel> DrugCategoryAlternatives
        {
            get
            {
                if (drugCategoryAlternatives == null)
                {
                    // Same exclusion rule as ContentAlternatives, keyed on the drug category.
                    drugCategoryAlternatives = this.DrugCategoryId == 0 ? new List<DrugViewModel>() : DrugViewModel.AllDrugs
                       .Where(x => (x.DrugCatId == this.DrugCategoryId && !(this.BrandId == x.DrugId && this.CompanyId == x.CompanyId)))
                       .ToList();
                }
                return drugCategoryAlternatives;
            }
            set { }
        }

        public List<DrugViewModel> TherapeuticCategoryAlternatives
        {
            get
            {
                if (therapeuticAlternatives == null)
                {
                    // Same exclusion rule again, keyed on the therapeutic category; an id of 0
                    // gives an empty list.
                    therapeuticAlternatives = this.TherapeuticCategoryId == 0 ? new List<DrugViewModel>() : DrugViewModel.AllDrugs
                       .Where(x => (x.TherapeuticId == this.TherapeuticCategoryId && !(this.BrandId == x.DrugId && this.CompanyId == x.CompanyId)))
                       .ToList();
                }
                return therapeuticAlternatives;
            }
            set { }
        }
        public List<PriceViewModel> Prices
        {
            get
            {
                // A null result is not kept, so the fetch is repeated on the next read.
                if (prices == null)
                {
                    prices = Item.GetPrices(BrandId, CompanyId);
                    // Successive OrderBy calls are stable sorts, so the final order is by
                    // DosageForm, then Strength, then PackSize.
                    if (prices != null)
                        prices = prices.OrderBy(x => x.PackSize).OrderBy(x => x.Strength).OrderBy(x => x.DosageForm).ToList();
                }
                return prices;
            }
        }
        #endregion
    
        /// <summary>
        /// Looks up by brand and company ids when both are non-zero, otherwise by the full name
        /// ignoring case; it blocks until the drug list has loaded. Returns null when no loaded
        /// drug matches.
        /// </summary>
        protected static BrandInfoViewModel GetBrandInfo(int brandId, int companyId, string nameWithCompany = "")
        {
            while (!DrugViewModel.IsDataLoaded)
                ;
            // Trimmed before the name comparison, so surrounding spaces in the requested name do
            // not prevent a match.
            nameWithCompany = nameWithCompany.Trim();
            var model = new BrandInfoViewModel();
            DrugViewModel drug;
            // The ids are used whenever both are non-zero; if either is zero the name is used
            // instead.
            if (brandId != 0 && companyId != 0)
                drug = DrugViewModel.AllDrugs.FirstOrDefault(x => x.DrugId == brandId && x.CompanyId == companyId);
            else
                drug = DrugViewModel.AllDrugs.FirstOrDefault(x => x.DrugName.Equals(nameWithCompany, StringComparison.OrdinalIgnoreCase));
            if (drug == null)
                return null;
            //Brand Information
            model.Title = drug.DrugName;
            model.BrandId = drug.DrugId;
            model.CompanyId = drug.CompanyId;
            model.CompanyName = drug.CompanyName;
            //General Information
            model.ItemCategoryId = drug.ItemCategoryId;
            model.TherapeuticCategoryId = drug.TherapeuticId;
            model.DrugCategoryId = drug.DrugCatId;
            model.ContentId = drug.ContentTitleId;
            //Dosage Information

            if (model.ContentId != 0)
            {
                // With a content id, the dosage comes from the brand's own dosage forms and
                // strengths. Otherwise DosageDetail takes the prescription content text of the
                // item category.
                var dosageForms = Item.GetDosageStrength(model.BrandId, model.CompanyId);
                model.SetDosageDetail(dosageForms);
            }
            else
                model.DosageDetail = DAL.Prescription.GetPrescriptionContent(model.ItemCategoryId);
            //Prescription Information
            model.SetPrescription();
            return model;
        }
    }
}
