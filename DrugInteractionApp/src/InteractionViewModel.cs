/*
 * Describes one drug interaction through plain properties and keeps shared static collections of
 * current and filtered interactions, which Reset and DrugViewModel.ClearInteractionSlection empty.
 * UpdateInteractions gathers drug ids from DrugViewModel.SelectedDrugs through GetSelectedGenerics
 * and asks InteractionMaster for the matching interactions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp
{
    public class InteractionViewModel
    {
        #region Static Features
        public static ObservableCollection<InteractionViewModel> CurrentInteractions { get; set; }

        public static ObservableCollection<InteractionViewModel> FilteredInteractions { get; set; }

        static InteractionViewModel()
        {
            CurrentInteractions = new ObservableCollection<InteractionViewModel>();
            FilteredInteractions = new ObservableCollection<InteractionViewModel>();
        }
        #endregion

        #region Instance Features

        public int InteractionId { get; set; }

        public List<DrugViewModel> FirstBrands { get; set; }

        public List<DrugViewModel> SecondBrands { get; set; }

        public string BookReference { get; set; }

        public string Severity { get; set; }

        public string Effects { get; set; }

        public string Mechanism { get; set; }

        public string Management { get; set; }

        public string AdditionalInfo { get; set; }

        #endregion

        #region Actions

        /// <summary>
        /// Skips the data query and returns an empty list when no ids are found.
        /// </summary>
        protected static List<InteractionMaster> UpdateInteractions()
        {
            var interactions = new List<InteractionViewModel>();
            var interactionMasters = new List<InteractionMaster>();
            var selectedGenerics = GetSelectedGenerics();

            if (selectedGenerics != null && selectedGenerics.Count > 0)
            {
                interactionMasters = InteractionMaster.GetInteractionsByGenericsSync(selectedGenerics);
            }

            return interactionMasters;
        }

        /// <summary>
        /// Ignores IsChecked, unlike DrugViewModel.GetCheckedGenericIds: a drug with generics
        /// contributes them, and any other drug contributes itself. Distinct runs on instances
        /// before the ids are taken, so separate objects sharing a DrugId each add that id.
        /// </summary>
        protected static List<int> GetSelectedGenerics()
        {
            List<DrugViewModel> gens = new List<DrugViewModel>();
            List<DrugViewModel> drugs = DrugViewModel.SelectedDrugs.ToList();
            var selectedGenerics = new List<int>(0);
            if (drugs != null && drugs.Count > 0)
            {
                foreach (var item in drugs)
                {
                    if (item.Generics != null && item.Generics.Count > 0)
                    {
                        gens = gens.Concat(item.Generics).ToList();
                    }
                    else
                    {
                        gens.Add(item);
                    }
                }
                selectedGenerics = gens.Distinct().Select(d => d.DrugId).ToList();
            }
            return selectedGenerics;
        }

        #endregion

        public static void Reset()
        {
            CurrentInteractions.Clear();
            FilteredInteractions.Clear();
        }
    }
}
