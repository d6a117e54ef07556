using DrugInteractionApp.DAL;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid.ViewModel
{
    /// <summary>
    /// Opens the core's prescribing information to the screens.
    /// </summary>
    public class PrescribedInfoViewModel_Droid : PrescribedInfoViewModel
    {
        public static new PrescribedInfoViewModel GetPrescriptionInfo(ItemCategory itemCategory, string name)
        {
            return PrescribedInfoViewModel.GetPrescriptionInfo(itemCategory, name);
        }
    }
}
