using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrugInteractionApp.DAL;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid.ViewModel
{
    /// <summary>
    /// The searchable items of the selected data subset, which DrugViewModel_Droid.GetDrugNamesAsync loads, and the
    /// drug categories, which are not searchable and are loaded on their own.
    /// </summary>
    public class CategoryViewModel_Droid : CategoryViewModel
    {
        public static new List<CategoryViewModel> AllSearchables
        {
            get { return allSearchables; }
            internal set { allSearchables = value; }
        }

        /// <summary>
        /// Loads the names of the drug categories that brand details show.
        /// </summary>
        public static Task LoadDataAsync()
        {
            return Task.Run(() =>
            {
                DrugCategories = Category.GetDrugCategories()
                    .Select(x => new CategoryViewModel { Id = x.CategoryId, Name = x.CategoryName })
                    .ToList();
                isDataLoaded = true;
            });
        }
    }
}
