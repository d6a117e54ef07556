/*
 * Picks the advertisement to show for a chosen category, and the fixed bottom advertisement, by
 * copying fields from the DAL AdBrand record into a view model; callers get null whenever no ad
 * applies.
 */
using System;

using DrugInteractionApp.DAL;
namespace DrugInteractionApp.ViewModel
{ 
    public class AdViewModel
    {
        public string FileName { get; set; }
        public int BrandId { get; set; }
        public int CompanyId { get; set; }
        public int ContentId { get; set; }

        /// <summary>
        /// For brand, content title, synonym and company categories, asks AdBrand for an ad,
        /// passing true only for a brand. Any other type, a missing ad, or an ad whose file name
        /// starts with "bottom" yields null, so bottom ads never show as category ads.
        /// </summary>
        public static AdViewModel GetAd(CategoryViewModel currentCategory)
        {
            AdViewModel adVM = new AdViewModel();

            AdBrand ad;
            switch (currentCategory.Type)
            {
                case CategoryType.Brand:
                case CategoryType.ContentTitle:
                case CategoryType.ContentTitleSynonym:
                case CategoryType.Company:
                    ad = AdBrand.GetAd(currentCategory.Id, currentCategory.Type == CategoryType.Brand);
                    if (ad != null && !ad.FileName.StartsWith("bottom"))
                    {
                        adVM.CompanyId = ad.CompanyId;
                        adVM.ContentId = ad.ContentId;
                        adVM.BrandId = ad.BrandId;
                        adVM.FileName = ad.FileName;

                    }
                    else
                        adVM = null;
                    break;

                default:
                    adVM = null;
                    break;
            }

            return adVM;
        }

        public static AdViewModel GetBottomAd()
        {
            string fileName = "bottom";
            AdViewModel adVM = null;
            AdBrand ad = AdBrand.GetAdWithFileName(fileName);
            if (ad != null)
            {
                // Only FileName is copied; the three ids stay 0.
                adVM = new AdViewModel { FileName = ad.FileName };
            }
            return adVM;
        }
    }
}
