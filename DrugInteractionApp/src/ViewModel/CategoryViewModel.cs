/*
 * Holds one searchable entry (brand, category, content title or company) whose kind comes from the
 * numeric range its Id falls in, plus static lists shared by all instances. The full list
 * allSearchables must be assigned first; the Brands, Companies, ContentTitles and
 * TherapeuticCategories getters then filter it lazily by the same Id ranges and cache the result,
 * and CompanyName and SynonymCategory read those caches. GetBrand turns a selection into drugs
 * from DrugViewModel.AllDrugs, and Reset empties every cache so the next load starts over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DrugInteractionApp.Models;
using System.ComponentModel;

namespace DrugInteractionApp.ViewModel
{
    public class CategoryViewModel
    {
        protected static List<CategoryViewModel> allSearchables;
        protected internal static bool isDataLoaded = false;

        protected static List<CategoryViewModel> AllSearchables
        {
            get
            {
                return allSearchables;
            }

            set
            {
                allSearchables = value;
            }
        }

        private static List<CategoryViewModel> _brands;
        private static List<CategoryViewModel> _companies;
        private static List<CategoryViewModel> _contentTitles;
        private static List<CategoryViewModel> _therapeuticCategories;
        private static List<CategoryViewModel> _drugCategories;
        public static List<CategoryViewModel> Brands
        {
            get
            {
                // The filter is rebuilt whenever the cache is null or empty, so an empty result is
                // filtered again on each access; allSearchables must already be assigned or Where
                // throws on null.
                if (_brands == null || _brands.Count < 1)
                {
                    _brands = new List<CategoryViewModel>();

                    int upperBound = 1000000;
                    // Takes every Id below 1000000, including zero and negatives, which matches
                    // the Brand rule in Type.
                    _brands = allSearchables.Where(x => (x.Id < upperBound)).ToList<CategoryViewModel>();
                }
                return _brands;
            }
        }
        public static List<CategoryViewModel> Companies
        {
            get
            {
                if (_companies != null && _companies.Count > 0)
                {
                    return _companies;
                }
                _companies = new List<CategoryViewModel>();
                // Same range as the Company type: 6000000 to 6999999.
                _companies = allSearchables.Where(x => (x.Id > 5999999 && x.Id < 7000000)).ToList<CategoryViewModel>();
                return _companies;
            }
        }
        public static List<CategoryViewModel> ContentTitles
        {
            get
            {
                if (_contentTitles == null || _contentTitles.Count < 1)
                {
                    _contentTitles = new List<CategoryViewModel>();
                    // Covers 5000000 to 5999999, so both ContentTitle and ContentTitleSynonym
                    // entries end up in this list.
                    _contentTitles = allSearchables.Where(x => (x.Id > 4999999 && x.Id < 6000000)).ToList<CategoryViewModel>();
                }
                return _contentTitles;
            }
        }
        /// <summary>
        /// Gets the therapeutic category list.
        /// </summary>
        /// <value>
        /// The therapeutic categories.
        /// </value>
        public static List<CategoryViewModel> TherapeuticCategories
        {
            get
            {
                if (_therapeuticCategories == null || _therapeuticCategories.Count < 1)
                {
                    _therapeuticCategories = new List<CategoryViewModel>();
                    // 1000000 to 1999999, the TherapeuticCategory range.
                    _therapeuticCategories = allSearchables.Where(x => (x.Id > 999999 && x.Id < 2000000)).ToList<CategoryViewModel>();
                }
                return _therapeuticCategories;
            }
        }
        public static List<CategoryViewModel> DrugCategories
        {
            get
            {
                // Never filtered from allSearchables; it only holds what the setter stores, and
                // reading it while null or empty swaps in a fresh empty list, so the getter never
                // returns null.
                if (_drugCategories == null || _drugCategories.Count < 1)
                {
                    _drugCategories = new List<CategoryViewModel>();
                }
                return _drugCategories;
            }
            set
            {
                _drugCategories = value;
            }
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int CompanyId { get; set; }

        string companyName;
        public string CompanyName
        {
            get
            {
                // 0 and -1 both mean no company, giving an empty name without a lookup.
                if (CompanyId == -1 || CompanyId == 0)
                {
                    return "";
                }

                // The found name is cached; a company missing from Companies caches an empty
                // string, which counts as unset, so the lookup repeats on every read.
                if (companyName == null || companyName == "")
                {
                    CategoryViewModel c = Companies.FirstOrDefault(x => x.Id == CompanyId);
                    companyName = c != null ? c.Name : string.Empty;
                }
                return companyName;
            }
            set
            {
                companyName = value;
            }
        }
        public CategoryType Type
        {
            get
            {
                // Checks run in order, so overlaps resolve to the first match: any Id below
                // 1000000, negatives included, is a Brand, and 5490000 to 5499999 is a
                // ContentTitle because that test comes before the synonym one. Ids 3000000 to
                // 4999999 and from 7000000 up fall through to UnIdentified.
                if (Id < 1000000)
                {
                    return CategoryType.Brand;
                }

                if (Id > 999999 && Id < 2000000)
                {
                    return CategoryType.TherapeuticCategory;
                }

                if (Id > 1999999 && Id < 3000000)
                {
                    return CategoryType.DrugCategory;
                }

                if (Id > 4999999 && Id < 5500000)
                {
                    return CategoryType.ContentTitle;
                }

                if (Id > 5490000 && Id < 6000000)
                {
                    return CategoryType.ContentTitleSynonym;
                }

                if (Id > 5999999 && Id < 7000000)
                {
                    return CategoryType.Company;
                }
                else // not identified
                {
                    return CategoryType.UnIdentified;
                }
            }
        }

        public CategoryViewModel SynonymCategory
        {
            get
            {
                CategoryViewModel synonymCategory = null;

                // Asks the DAL on every read; 0 means no synonym, and an exception while searching
                // ContentTitles is swallowed, leaving null.
                int synonymId = DAL.BrandGeneric.GetSynonymCategory(Id);
                if (synonymId != 0)
                {
                    try
                    {
                        synonymCategory = ContentTitles.FirstOrDefault(x => x.Id == synonymId);
                    }
                    catch (Exception)
                    {
                    }
                }
                return synonymCategory;
            }
        }

        public static string GetDrugCategory(int id)
        {
            return DAL.Category.GetDrugCategoryName(id);
        }

        // Get selected brands
        public static List<DrugViewModel> GetBrand(CategoryViewModel selection)
        {
            // A null selection, or a type other than Company, TherapeuticCategory or ContentTitle,
            // returns this empty list; matches are ordered by DrugName.
            List<DrugViewModel> selectedBrands = new List<DrugViewModel>();

            if (selection != null)
            {
                while (!DrugViewModel.IsDataLoaded) ;

                switch (selection.Type)
                {

                    case CategoryType.Company:
                        selectedBrands = DrugViewModel.AllDrugs.Where(x => x.CompanyId == selection.Id).OrderBy(x => x.DrugName).ToList<DrugViewModel>();
                        break;

                    case CategoryType.TherapeuticCategory:
                        selectedBrands = DrugViewModel.AllDrugs.Where(x => x.TherapeuticId == selection.Id).OrderBy(x => x.DrugName).ToList<DrugViewModel>();
                        break;

                    case CategoryType.ContentTitle:
                        selectedBrands = DrugViewModel.AllDrugs.Where(x => x.ContentTitleId == selection.Id).OrderBy(x => x.DrugName).ToList<DrugViewModel>();
                        break;
                }
            }
            return selectedBrands;
        }

        public DrugInteractionApp.DAL.ItemCategory IsBrandwise()
        {
            // Defaults to a brandwise category; only a ContentTitle whose stored item category
            // exists and is not brandwise returns that stored record instead.
            DrugInteractionApp.DAL.ItemCategory brandWiseCategory = new DrugInteractionApp.DAL.ItemCategory();

            brandWiseCategory.IsBrandwise = true;

            if (this.Type == CategoryType.ContentTitle)
            {
                DrugInteractionApp.DAL.ItemCategory itemCategory = DrugInteractionApp.DAL.ItemCategory.GetItemCategory(this.Id);

                if (itemCategory != null && !itemCategory.IsBrandwise)
                {
                    brandWiseCategory = itemCategory;
                }
            }

            return brandWiseCategory;
        }

        public override string ToString()
        {
            // Keeps the text before the first "||"; for example, Name "Alpha||x" with CompanyName
            // "Beta" gives "Alpha Beta", and with no company it gives "Alpha " with a trailing
            // space.
            string modifiedName = this.Name.Split(new string[] { "||" }, StringSplitOptions.None)[0];

            return string.Format("{0} {1}", modifiedName, this.CompanyName);
        }

        public static void Reset()
        {
            // Lists are cleared before being dropped, so any caller still holding a list returned
            // by these getters sees it emptied too.
            if (allSearchables != null)
            {
                allSearchables.Clear();
                allSearchables = null;
            }
            if (_brands != null)
            {
                _brands.Clear();
            }
            _brands = null;

            if (_companies != null)
            {
                _companies.Clear();
            }
            _companies = null;

            if (_contentTitles != null)
            {
                _contentTitles.Clear();
            }
            _contentTitles = null;

            if (_therapeuticCategories != null)
            {
                _therapeuticCategories.Clear();
            }
            _therapeuticCategories = null;

            if (_drugCategories != null)
            {
                _drugCategories.Clear();
            }
            _drugCategories = null;

            // After this, the cache getters rebuild from whatever allSearchables is assigned next.
            isDataLoaded = false;
        }
    }
}
