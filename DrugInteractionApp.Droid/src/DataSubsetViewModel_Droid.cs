/*
 * Wraps the data-access DataSubset records in a list of view models that is built on first read
 * and cached in a static field shared by all instances, and lets one subset become the current
 * one. Choosing a new subset writes its id to the database layer and to the stored profile. It
 * then clears the cached subsets along with the drug, category and interaction view-model caches,
 * so the next reads rebuild from the new selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.DAL;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid
{
    public class DataSubsetViewModel_Droid
    {
        /// <summary>
        /// Shared cache behind AllSubsets; a null or empty value means it is rebuilt on the next
        /// read.
        /// </summary>
        private static List<DataSubsetViewModel_Droid> allSubsets;

        public int DataSubsetId { get; set; }

        public int DataSetId { get; set; }

        public string DataSubsetName { get; set; }

        public string DataSubsetCurrency { get; set; }

        /// <summary>
        /// Get all data subsets
        /// </summary>
        public static List<DataSubsetViewModel_Droid> AllSubsets
        {
            get
            {
                // An empty cached list counts as unbuilt, so when the database has no subsets
                // every read queries it again.
                if (allSubsets == null || allSubsets.Count < 1)
                {
                    List<DataSubsetViewModel_Droid> tempList = new List<DataSubsetViewModel_Droid>();

                    List<DataSubset> dataSubsets = DAL.DataSubset.GetAll();
                    if (dataSubsets != null)
                    {
                        // Copies the four fields of each record; a null result from GetAll leaves
                        // the list empty.
                        foreach (DataSubset localDataSubset in dataSubsets)
                        {

                            DataSubsetViewModel_Droid dataSubsetViewModel = new DataSubsetViewModel_Droid
                            {
                                DataSetId = localDataSubset.DataSetId,
                                DataSubsetId = localDataSubset.DataSubsetId,
                                DataSubsetName = localDataSubset.DataSubsetName,
                                DataSubsetCurrency = localDataSubset.DataSubsetCurrency,
                            };

                            tempList.Add(dataSubsetViewModel);
                        }
                    }

                    allSubsets = tempList != null ? tempList : new List<DataSubsetViewModel_Droid>();
                }

                return allSubsets;
            }
            set
            {
                allSubsets = value;
            }
        }

        /// <summary>
        /// Set default data subset
        /// </summary>
        public void SetAsDefaultDataSubset(bool isMultiThreadPossible = true)
        {
            // Zero is treated as no subset, and picking the current id again does nothing, so the
            // profile write and cache resets happen only on a real change.
            if (DataSubsetId != 0 && DataSubsetId != DAL.Database.DataSubsetId)
            {
                DAL.Database.DataSubsetId = DataSubsetId;

                AppProfileViewModel appProfileViewModel = AppProfileViewModel.GetProfile();
                // The profile is rebuilt from the stored one with only SelectedDataSubsetId
                // changed; a profile property not listed in this initializer would be saved at its
                // default.
                AppProfileViewModel.SetProfile(new AppProfileViewModel
                {
                    Email = appProfileViewModel.Email,
                    IsDataExist = appProfileViewModel.IsDataExist,
                    SelectedDataSubsetId = DataSubsetId,
                    SelectedDatasetId = appProfileViewModel.SelectedDatasetId,
                    DataUpdateCheck = appProfileViewModel.DataUpdateCheck,
                    DataDownloadDate = appProfileViewModel.DataDownloadDate,
                    GUID = appProfileViewModel.GUID
                }, isMultiThreadPossible);

                DrugViewModel.AllDrugs = new List<DrugViewModel>();
                ResetAll();
            }
        }

        /// <summary>
        /// Reset all data
        /// </summary>
        internal static void ResetAll()
        {
            // Clears the field directly, so the next AllSubsets read reloads from the database.
            allSubsets = null;
            DrugViewModel.Reset();
            CategoryViewModel.Reset();
            InteractionViewModel.Reset();
        }

        /// <summary>
        /// To string
        /// </summary>
        public override string ToString()
        {
            // Anything that shows the object through ToString displays the subset name; a null
            // name gives null.
            return DataSubsetName;
        }

        /// <summary>
        /// Reset
        /// </summary>
        internal static void Reset()
        {
            // Goes through the setter, which clears the same cache, but unlike ResetAll leaves the
            // drug, category and interaction caches untouched.
            AllSubsets = null;
        }
    }
}
