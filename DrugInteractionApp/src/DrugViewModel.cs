/*
 * Holds one drug entry as a bindable object and, through static members, the shared drug catalogue
 * and the user's current selection. Instance properties derive a type letter from numeric id
 * ranges and parse company names from "||"-separated names. They also load generic ids lazily
 * through BrandGeneric and resolve them against AllGenerics, which is itself filtered from
 * AllDrugs. Static actions change SelectedDrugs in place and keep the IsChecked and IsHighlighted
 * flags of selected drugs and their generics in step. Selection is saved as State rows and rebuilt
 * from AllDrugs, and Reset clears the shared lists and IsDataLoaded so data can be loaded again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp
{
    public class DrugViewModel : INotifyPropertyChanged
    {
        #region Static Features

        /// <summary>
        /// Shared load flag: GetAllDrugsAsync returns early while it is true, SelectNewDrug waits
        /// for it, and Reset clears it.
        /// </summary>
        private static bool _isDataLoaded;
        public static bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set { _isDataLoaded = value; }
        }

        /// <summary>
        /// Catalogue shared by all instances; AllGenerics is filtered from it and RestoreStateAsync
        /// looks drugs up in it by id.
        /// </summary>
        private static List<DrugViewModel> allDrugs;
        public static List<DrugViewModel> AllDrugs
        {
            get { return allDrugs; }
            set {
                allDrugs = value;                
            }
        }

        private static List<DrugViewModel> allGenerics;
        private static List<DrugViewModel> AllGenerics
        {
            get
            {
                // Refilled whenever the cache is null or empty, so an empty AllDrugs is filtered
                // again on every read; the range 3000000 to 3999999 is the same one DrugType
                // labels "G".
                if (allGenerics == null || allGenerics.Count < 1)
                {
                    allGenerics = AllDrugs.Where(x => x.DrugId > 2999999 && x.DrugId < 4000000).ToList();
                }
                return allGenerics;
            }
            set { allGenerics = value; }
        }

        /// <summary>
        /// Lookup list searched by SelectNewDrug and SynonymDrug; the static constructor does not
        /// create it, so it stays null until assigned.
        /// </summary>
        public static List<DrugViewModel> InteractionSearchSource { get; set; }

        protected static int SetDrugCount { get; set; }

        public static ObservableCollection<DrugViewModel> SelectedDrugs { get; set; }

        public static ObservableCollection<DrugViewModel> FilteredDrugs { get; set; }

        /// <summary>
        /// Creates the shared collections so static actions can run before any load; the empty
        /// AllGenerics is refilled from AllDrugs on its first read.
        /// </summary>
        static DrugViewModel()
        {
            AllDrugs = new List<DrugViewModel>();
            AllGenerics = new List<DrugViewModel>();
            SelectedDrugs = new ObservableCollection<DrugViewModel>();
            FilteredDrugs = new ObservableCollection<DrugViewModel>();
        }

        #endregion

        #region Instance Features

        private int _drugId;
        public int DrugId
        {
            get { return _drugId; }
            set
            {
                _drugId = value;
                OnPropertyChanged("DrugId");
            }
        }

        private string _drugType;

        public string DrugType
        {
            get
            {
                // The letter comes from the id range and is cached once non-empty, so it reflects
                // DrugId at the first read: 523 gives "B", 3000123 gives "G", 4000001 gives "M",
                // and 2000000 gives "", which is recomputed on every read.
                if (string.IsNullOrEmpty(_drugType))
                {
                    if (DrugId < 1000000)
                    {
                        _drugType = "B";
                    }
                    else if (DrugId > 2999999 && DrugId < 4000000)
                    {
                        _drugType = "G";
                    }
                    else if (DrugId > 3999999 && DrugId < 5000000)
                    {
                        _drugType = "M";
                    }
                    else
                    {
                        _drugType = "";
                    }
                }
                return _drugType;
            }
            set
            {
                _drugType = value;
            }
        }

        private string _drugName;
        public string DrugName
        {
            get { return _drugName; }
            set
            {
                _drugName = value;
                OnPropertyChanged("DrugName");
            }
        }

        public int CompanyId { get; set; }

        private string _companyName;
        public string CompanyName
        {
            get
            {
                // Only "B" drugs derive a company: the name is split on "||" with empty parts
                // dropped, and the last part is kept when there are at least two, so "Alpha||Beta"
                // yields "Beta" and a name without the separator yields an empty string.
                if (DrugType == "B" && string.IsNullOrEmpty(_companyName) && DrugName != null)
                {
                    _companyName = "";
                    var words = DrugName.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                    if (words != null && words.Length > 1)
                    {
                        _companyName = words[words.Length - 1];
                    }
                }
                return _companyName;
            }
            set
            {
                _companyName = value;
            }
        }

        private string _genericNames;

        public string GenericNames
        {
            get
            {
                // Tests the backing field rather than DrugType, so the names are joined only after
                // DrugType has been read or assigned; the result joins each generic's DrugName
                // with ", ".
                if (_drugType == "B" && string.IsNullOrEmpty(_genericNames))
                {
                    var names = Generics.Select(x => x.DrugName).ToArray();
                    _genericNames = string.Join(", ", names);
                }
                return _genericNames;
            }
            set
            {
                _genericNames = value;
                OnPropertyChanged("GenericNames");
            }
        }

        private List<int> _genericIDs;
        public List<int> GenericIDs
        {
            get
            {
                // Only ids below 1000000 query BrandGeneric. A null or empty answer leaves an
                // empty list, which is queried again on the next read. For other ids the getter
                // returns whatever was assigned, which may be null.
                if (DrugId < 1000000)
                {
                    if (_genericIDs == null || _genericIDs.Count < 1)
                    {
                        _genericIDs = new List<int>();
                        var ids = BrandGeneric.GetGenericsSync(DrugId);
                        _genericIDs = ids == null ? _genericIDs : ids;
                    }
                }
                return _genericIDs;
            }
            set { _genericIDs = value; }
        }

        public int GenericCount { get; set; }

        public int ItemCategoryId { get; set; }

        public int ContentTitleId { get; set; }

        public int DrugCatId { get; set; }

        public int TherapeuticId { get; set; }

        public List<int> ItemCategoryIds { get; set; }


        private List<DrugViewModel> _generics;
        public List<DrugViewModel> Generics
        {
            get
            {
                // Never returns null. Ids below 1000000 that have generic ids take the matching
                // AllGenerics entries, filled once and kept while non-empty. Every other case gets
                // a fresh empty list on each read, discarding any assigned value. Distinct
                // compares instances, because the class does not override Equals.
                if (DrugId < 1000000 && GenericIDs != null && GenericIDs.Count > 0)
                {
                    if (_generics == null || _generics.Count == 0)
                    {
                        _generics = new List<DrugViewModel>();
                        var res = AllGenerics.Where(x => GenericIDs.Contains(x.DrugId)).Distinct().ToList();
                        if (res != null)
                        {
                            _generics = res;
                        }
                    }
                }
                else
                {
                    _generics = new List<DrugViewModel>();
                }
                return _generics;
            }
            set
            {
                _generics = value;
                OnPropertyChanged("Generics");
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private bool _isHighlighted;
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                OnPropertyChanged("IsHighlighted");
            }
        }

        private int _numOfInteractions;

        public int NumOfInteractions
        {
            get { return _numOfInteractions; }
            set
            {
                _numOfInteractions = value;
            }
        }

        public DrugViewModel SynonymDrug
        {
            get
            {
                // BrandGeneric is queried on every read, and 0 means no synonym. Lookup errors,
                // such as a null InteractionSearchSource, are swallowed, and the drug itself is
                // returned whenever no match is found.
                DrugViewModel drug = null;
                var synonymId = BrandGeneric.GetSynonymCategory(DrugId);
                if (synonymId != 0)
                {
                    try
                    {
                        drug = InteractionSearchSource.FirstOrDefault(x => x.DrugId == synonymId);
                    }
                    catch (Exception)
                    { }
                }
                return drug == null ? this : drug;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Builds a detached instance holding only id, name and company. CompanyName is read
        /// through its getter, so a derived company is copied, while flags, generics and counts
        /// start at their defaults.
        /// </summary>
        public DrugViewModel GetCopyForInteraction()
        {
            return new DrugViewModel {
                DrugId = DrugId,
                DrugName = DrugName,
                CompanyId = CompanyId,
                CompanyName = CompanyName
            };
        }

        /// <summary>
        /// Strips whole millions from the id, which gives DrugId modulo 1000000 for non-negative
        /// ids: 3000123 loops three times and returns 123, while any id below 1000000 comes back
        /// unchanged.
        /// </summary>
        public int GetIdForInteraction()
        {
            var dt = DrugType;
            var id = DrugId;
            var quotient = 0;
            var subtractor = 1000000;
            while (id >= subtractor)
            {
                id = id - subtractor;
                quotient = quotient + 1;
            }

            return DrugId - (quotient * subtractor);
        }

        /// <summary>
        /// Raised only by the setters that call it; DrugType, CompanyName, CompanyId and
        /// NumOfInteractions change without notifying bound views.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion

        #region Actions

        /// <summary>
        /// FilteredDrugs is created when null and then emptied; a null userInput throws at ToLower.
        /// </summary>
        public static void FilterDrugs(string userInput)
        {
            if (FilteredDrugs == null)
            {
                FilteredDrugs = new ObservableCollection<DrugViewModel>();
            }
            FilteredDrugs.Clear();
            var wordCount = userInput.ToLower().Trim().Length;            
        }

        public static void SelectNewDrug(DrugViewModel newDrug)
        {
            if (newDrug != null)
            {
                // Spins until IsDataLoaded is true, so this call holds its thread until a load
                // sets the flag.
                do
                {
                } while (!IsDataLoaded);

                // Swaps the argument for the InteractionSearchSource entry with the same DrugName,
                // so the selection holds the shared instance; when there is no match, nothing is
                // added.
                newDrug = InteractionSearchSource.FirstOrDefault(x => x.DrugName.Equals(newDrug.DrugName));
                if (newDrug != null)
                {
                    // Reading both properties fills their lazy caches before the drug enters the
                    // selection.
                    var ids = newDrug.GenericIDs;
                    var gens = newDrug.Generics;
                    if(SelectedDrugs == null)
                    {
                        SelectedDrugs = new ObservableCollection<DrugViewModel>();
                    }

                    // A drug counts as already selected when both DrugId and CompanyId match; a
                    // new one enters unchecked.
                    bool alreadyAdded = SelectedDrugs.Any(x => x.DrugId == newDrug.DrugId && x.CompanyId == newDrug.CompanyId);
                    if (!alreadyAdded)
                    {
                        newDrug.IsChecked = false;
                        SelectedDrugs.Add(newDrug);
                    }
                }
            }
        }

        /// <summary>
        /// Removes by reference, so the caller must pass the instance held in SelectedDrugs.
        /// </summary>
        public static void RemoveDrug(DrugViewModel drugToRemove)
        {
            SelectedDrugs.Remove(drugToRemove);
        }

        /// <summary>
        /// Iterates over a snapshot so SelectedDrugs can change inside the loop. A checked drug is
        /// removed, and its unchecked generics that are not selected yet are added in its place.
        /// For example, a brand with A checked and B unchecked is replaced by B.
        /// </summary>
        public static void RemoveCheckedDrugs()
        {
            var currentSelection = SelectedDrugs.ToList();
            foreach (var item in currentSelection)
            {
                if (item.IsChecked)
                {
                    if (item.Generics == null)
                    {
                        item.NumOfInteractions = 0;
                        SelectedDrugs.Remove(item);
                    }
                    else
                    {
                        foreach (var generic in item.Generics.Where(x => !x.IsChecked))
                        {
                            bool alreadyAdded = false;
                            // Scans the live SelectedDrugs, which already holds generics added for
                            // earlier items in this pass, so a generic shared by two checked drugs
                            // is added once.
                            foreach(var d in SelectedDrugs)
                            {
                                if (d.DrugId == generic.DrugId)
                                {
                                    alreadyAdded = true;
                                    break;
                                }
                            }
                            if (!alreadyAdded)
                            {
                                SelectedDrugs.Add(generic);
                            }
                        }
                        item.NumOfInteractions = 0;
                        SelectedDrugs.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the clicked drug, then syncs. A selected drug with the same id takes the new
        /// state and pushes it to all its generics. Any other selected drug with generics updates
        /// its matching generic and becomes checked only if any of its generics is checked.
        /// </summary>
        public static void SetIsChecked(DrugViewModel clickedDrug)
        {
            // Toggles first so every matching copy below takes the new value. Example: a selected
            // drug has generics A and B, both unchecked. Clicking A checks A and, through the else
            // branch, checks the parent; clicking A again unchecks both.
            clickedDrug.IsChecked = !clickedDrug.IsChecked;
            foreach (var parent in SelectedDrugs)
            {
                if (parent.DrugId == clickedDrug.DrugId)
                {
                    parent.IsChecked = clickedDrug.IsChecked;
                    if (parent.Generics != null)
                    {
                        foreach (var x in parent.Generics)
                        {
                            x.IsChecked = clickedDrug.IsChecked;
                        }
                    }
                }
                else if (parent.Generics.Count > 0)
                {
                    bool isChecked = false;
                    foreach (var child in parent.Generics)
                    {
                        if (child.DrugId == clickedDrug.DrugId)
                        {
                            child.IsChecked = clickedDrug.IsChecked;
                        }
                        if (child.IsChecked)
                        {
                            isChecked = true;
                        }
                    }
                    parent.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Toggles the focused drug, then copies its state to every selected drug with that id and
        /// to every matching generic inside any selected drug; parents keep their own highlight
        /// state.
        /// </summary>
        public static void SetIsHighlighted(DrugViewModel focusedDrug)
        {
            focusedDrug.IsHighlighted = !focusedDrug.IsHighlighted;
            foreach (var parent in SelectedDrugs)
            {
                if (parent.DrugId == focusedDrug.DrugId)
                {
                    parent.IsHighlighted = focusedDrug.IsHighlighted;
                }
                if (parent.Generics != null)
                {
                    foreach (var x in parent.Generics)
                    {
                        if (x.DrugId == focusedDrug.DrugId)
                        {
                            x.IsHighlighted = focusedDrug.IsHighlighted;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag on every selected drug and on each of its generics, including generics
        /// shared by several selected drugs.
        /// </summary>
        public static void CheckAllDrugs(bool boolToSet)
        {
            foreach (var item in SelectedDrugs)
            {
                item.IsChecked = boolToSet;
                if (item.Generics != null)
                {
                    foreach (var g in item.Generics)
                    {
                        g.IsChecked = boolToSet;
                    }
                }
            }
        }

        /// <summary>
        /// Only checked drugs count: a drug without generics as itself, otherwise only its checked
        /// generics, each id once. Returns an empty list, never null.
        /// </summary>
        public static List<int> GetCheckedGenericIds()
        {
            // Example: a checked drug whose generics 3000001 and 3000002 are checked and
            // unchecked, plus a checked drug 4000005 with no generics, gives [3000001, 4000005].
            var result = new List<int>(0);
            foreach (var item in SelectedDrugs)
            {
                if (item.IsChecked)
                {
                    if (item.Generics.Count == 0)
                    {
                        if (!result.Contains(item.DrugId))
                        {
                            result.Add(item.DrugId);
                        }
                    }
                    else
                    {
                        foreach (var generic in item.Generics)
                        {
                            if (generic.IsChecked && !result.Contains(generic.DrugId))
                            {
                                result.Add(generic.DrugId);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns success at once when data is already loaded. Otherwise it replaces AllDrugs with
        /// an empty list and appends the category names to listToSet. Any exception from the fetch
        /// becomes a Failure result.
        /// </summary>
        protected internal static async Task<FuncResult> GetAllDrugsAsync(List<CategoryInfo> listToSet)
        {
            var result = new FuncResult();
            if (_isDataLoaded)
            {
                result.Success();
                return result;
            }
            
            AllDrugs = new List<DrugViewModel>();
            try
            {
                listToSet.AddRange(await Category.GetAllNamesAsync());
                result.Success();
            }
            catch (Exception)
            {
                result.Failure("Drugs fetched failed.");
            }
            return result;
        }

        public static FuncResult SaveState()
        {
            if (SelectedDrugs != null)
            {
                // Each selected drug becomes a row with Parent 0, followed by one row per generic
                // whose Parent is that drug's id; every row has IsMarked false. Reading Generics
                // here may query BrandGeneric. A null selection writes nothing and reports
                // success.
                List<State> stateList = new List<State>(0);
                foreach (var drug in SelectedDrugs)
                {
                    stateList.Add(new State()
                    {
                        DrugID = drug._drugId,
                        IsMarked = false,
                        Parent = 0
                    });
                    if (drug.Generics != null && drug.Generics.Count > 0)
                    {
                        var localGenList = drug.Generics.Select(d => new State { DrugID = d.DrugId, IsMarked = false, Parent = drug.DrugId }).ToList();
                        stateList = stateList.Concat(localGenList).ToList();
                    }
                }

                return State.Insert(stateList);
            }
            else
            {
                var result = new FuncResult();
                result.Success();
                return result;
            }
        }

        public static async Task<FuncResult> RestoreStateAsync()
        {
            var result = new FuncResult();
            try
            {
                var states = await State.GetStateAsync();

                // Only Parent 0 rows are used, and generics return through each drug's Generics
                // property. First throws when an id is missing from AllDrugs, which becomes a
                // Failure, and drugs added before that point stay in SelectedDrugs.
                foreach (var item in states.Where(s => s.Parent == 0))
                {
                    var drug = AllDrugs.First(d => d.DrugId == item.DrugID);
                    drug.IsChecked = false;
                    if (drug.Generics != null)
                    {
                        foreach (var generic in drug.Generics)
                        {
                            generic.IsChecked = false;
                        }
                    }
                    SelectedDrugs.Add(drug);
                }
                result.Success();
            }

            catch (Exception)
            {
                result.Failure("Restore State Failed!");
            }
            return result;
        }

        /// <summary>
        /// Returns the trimmed text before the first "||", the whole untrimmed name when there is
        /// no separator, and an empty string for a null or empty name; "Alpha || Beta" gives
        /// "Alpha".
        /// </summary>
        public string ExtractBrandName()
        {
            if (this.DrugName != null && this.DrugName != "")
            {
                var index = DrugName.IndexOf("||");
                if (index == -1)
                {
                    return DrugName;
                }
                return DrugName.Substring(0, index).Trim();
            }
            return "";
        }
        #endregion

#region Others
        /// <summary>
        /// AllDrugs becomes null and IsDataLoaded false, so the next GetAllDrugsAsync call
        /// recreates AllDrugs instead of returning early.
        /// </summary>
        public static void Reset()
        {
            if (AllDrugs != null)
            {
                AllDrugs.Clear();
                AllDrugs = null;
            }
            AllGenerics = null;
            SelectedDrugs.Clear();
            FilteredDrugs.Clear();
            SetDrugCount = 0;
            IsDataLoaded = false;
            Category.Reset();
        }


        /// <summary>
        /// Joins the first "||" segment with CompanyName: a "B" drug named "Alpha||Beta" gives
        /// "Alpha Beta", and a null company is formatted as empty text.
        /// </summary>
        public override string ToString()
        {
            var name = DrugName.Split(new[] { "||" }, StringSplitOptions.None)[0];
            var companyName = CompanyName;
            return String.Format("{0} {1}", name, companyName);
        }

        /// <summary>
        /// Empties the selection together with both InteractionViewModel collections, so no
        /// interaction results remain for drugs that are no longer selected.
        /// </summary>
        public static void ClearInteractionSlection()
        {
            SelectedDrugs.Clear();
            InteractionViewModel.CurrentInteractions.Clear();
            InteractionViewModel.FilteredInteractions.Clear();
        }

        #endregion
    }
}
