using System.Collections.Generic;
using System.Linq;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.Droid.ViewModel
{
    /// <summary>
    /// The interactions between the drugs selected in the checker.
    /// </summary>
    public class InteractionViewModel_Droid : InteractionViewModel
    {
        /// <summary>
        /// Rebuilds CurrentInteractions and FilteredInteractions from the selected drugs: one entry an interaction,
        /// with the selected drugs that hold its first generics on one side and those that hold its second
        /// generics on the other. Each selected drug counts the interactions it takes part in.
        /// </summary>
        public static new void UpdateInteractions()
        {
            List<InteractionMaster> rows = InteractionViewModel.UpdateInteractions();
            List<DrugViewModel> selectedDrugs = DrugViewModel.SelectedDrugs.ToList();
            foreach (DrugViewModel drug in selectedDrugs)
            {
                drug.NumOfInteractions = 0;
            }
            CurrentInteractions.Clear();
            FilteredInteractions.Clear();
            foreach (IGrouping<int, InteractionMaster> interaction in rows.GroupBy(x => x.InteractionMasterId))
            {
                List<int> firstGenerics = interaction.Select(x => x.FirstGeneric).ToList();
                List<int> secondGenerics = interaction.Select(x => x.SecondGeneric).ToList();
                InteractionMaster master = interaction.First();
                InteractionViewModel model = new InteractionViewModel
                {
                    InteractionId = master.InteractionMasterId,
                    FirstBrands = selectedDrugs.Where(x => HoldsAny(x, firstGenerics)).ToList(),
                    SecondBrands = selectedDrugs.Where(x => HoldsAny(x, secondGenerics)).ToList(),
                    Severity = master.Severity,
                    Effects = master.Effect,
                    Mechanism = master.Mechanism,
                    Management = master.Management,
                    BookReference = master.BookReference,
                    AdditionalInfo = master.AdditionalInfo
                };
                foreach (DrugViewModel drug in model.FirstBrands.Union(model.SecondBrands))
                {
                    drug.NumOfInteractions++;
                }
                CurrentInteractions.Add(model);
                FilteredInteractions.Add(model);
            }
        }

        /// <summary>
        /// A drug with generics holds them; one without holds itself, as GetSelectedGenerics counts it.
        /// </summary>
        private static bool HoldsAny(DrugViewModel drug, List<int> genericIds)
        {
            return drug.Generics.Count > 0 ? drug.Generics.Any(x => genericIds.Contains(x.DrugId)) : genericIds.Contains(drug.DrugId);
        }
    }
}
