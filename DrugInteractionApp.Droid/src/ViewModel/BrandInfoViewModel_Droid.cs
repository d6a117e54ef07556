using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid.ViewModel
{
    /// <summary>
    /// Opens the core's brand details to the screens.
    /// </summary>
    public class BrandInfoViewModel_Droid : BrandInfoViewModel
    {
        public static new BrandInfoViewModel GetBrandInfo(int brandId, int companyId, string nameWithCompany)
        {
            return BrandInfoViewModel.GetBrandInfo(brandId, companyId, nameWithCompany);
        }
    }
}
