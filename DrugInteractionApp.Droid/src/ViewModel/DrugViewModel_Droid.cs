using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrugInteractionApp.DAL;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid.ViewModel
{
    /// <summary>
    /// Loads the searchable names and the drugs of the selected data subset, and tells the core they are loaded.
    /// </summary>
    public class DrugViewModel_Droid : DrugViewModel
    {
        /// <summary>
        /// Fills CategoryViewModel_Droid.AllSearchables, AllDrugs (brands, generics and miscellaneous drugs) and
        /// InteractionSearchSource (the drugs whose interactions can be checked: brands with generics, generics and
        /// miscellaneous drugs) from the CategoryInfo rows; a brand is named "brand||company", and each drug carries its
        /// company's name (empty for generics and miscellaneous drugs, which the checker shows with it). Does nothing once
        /// the data is loaded.
        /// </summary>
        public static async Task<FuncResult> GetDrugNamesAsync()
        {
            FuncResult result = new FuncResult();
            if (IsDataLoaded)
            {
                result.Success();
                return result;
            }
            try
            {
                // A generic comes twice, from its subset and from the rows all subsets share.
                List<CategoryInfo> rows = (await Category.LoadDataAsync())
                    .GroupBy(x => new { x.CategoryId, CompanyId = Math.Max(x.CompanyId, 0) })
                    .Select(x => x.First())
                    .ToList();
                Dictionary<int, string> companies = rows.Where(x => x.CategoryId > 5999999 && x.CategoryId < 7000000)
                    .GroupBy(x => x.CategoryId)
                    .ToDictionary(x => x.Key, x => x.First().CategoryName);

                Func<CategoryInfo, string> name = x => x.CategoryId < 1000000 && companies.ContainsKey(x.CompanyId)
                    ? x.CategoryName + "||" + companies[x.CompanyId]
                    : x.CategoryName;

                CategoryViewModel_Droid.AllSearchables = rows
                    .Select(x => new CategoryViewModel { Id = x.CategoryId, Name = name(x), CompanyId = x.CompanyId })
                    .ToList();
                AllDrugs = rows
                    .Where(x => x.CategoryId < 1000000 || (x.CategoryId > 2999999 && x.CategoryId < 5000000))
                    .Select(x => new DrugViewModel
                    {
                        DrugId = x.CategoryId,
                        DrugName = name(x),
                        CompanyId = x.CompanyId,
                        CompanyName = companies.ContainsKey(x.CompanyId) ? companies[x.CompanyId] : "",
                        ItemCategoryId = x.ItemCategoryId,
                        ContentTitleId = x.ContentId,
                        DrugCatId = x.DrugCategoryId,
                        TherapeuticId = x.TherapeuticId,
                        GenericCount = x.GenericCount
                    })
                    .ToList();
                InteractionSearchSource = AllDrugs.Where(x => x.DrugType != "B" || x.GenericCount > 0).ToList();

                Category.isNamesLoaded = true;
                Category.isDataLoaded = true;
                IsDataLoaded = true;
                result.Success();
            }
            catch (Exception ex)
            {
                ConsoleLogger.Output.Error("Loading the drug names failed: " + ex.Message);
                result.Failure("Drugs fetched failed.");
            }
            return result;
        }

        /// <summary>
        /// The drug of the interaction checker's search with that name, or null.
        /// </summary>
        public static DrugViewModel GetDrug(string drugName)
        {
            return InteractionSearchSource.FirstOrDefault(x => x.DrugName == drugName);
        }
    }
}
