/*
 * Shows a drug's brands, or its alternatives grouped by shared content, drug category and
 * therapeutic category, as a list of rows inside a fragment, with a search box that narrows that
 * list as the user types. OnCreateView reads the currently open drug from PrescribingInfomation,
 * picks the starting list into the static listBrands and renders at most 25 rows through
 * MedicineAdapter. The three category buttons swap listBrands for another group, clear the search
 * and re-render. Typing filters listBrands in three tiers and scrolls the host MainActivity so the
 * header sits under its search bar. Tapping a row opens that medicine in the host activity and
 * records it in history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using DrugInteractionApp.Droid.ExtensionMethod;
using System.Timers;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using DrugInteractionApp.Assets;
using DrugInteractionApp.Configuration;
using DrugInteractionApp.ViewModel;
using DrugInteractionApp.Droid.ViewModel;
using Firebase.Analytics;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Android.Widget;
using Android.Content;
using Android.Net;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Fragment that hosts the brands or alternatives list under a drug's prescribing information;
    /// it depends on MainActivity being its host for scrolling, navigation and keyboard handling.
    /// </summary>
    [Obsolete]
    public class SearchBarAndAlternatives : Android.App.Fragment
    {
        /// <summary>
        /// Equals 1 while the count label has not yet been saved for the current search; the first
        /// keystroke saves the label and bumps this, and clearing the search or switching groups
        /// sets it back to 1.
        /// </summary>
        int countToGetText = 1;
        /// <summary>
        /// Records which group is on screen: brands, or one of the three alternative groups.
        /// </summary>
        private AlternativeListType listType;
        /// <summary>
        /// Copy of the count label taken before a search began, put back when the search box is
        /// emptied.
        /// </summary>
        string savedCountLabel = "";
        private FirebaseAnalytics firebaseAnalytics;
        private Android.OS.Bundle bundles;
        private ListView _listview;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        private AutoCompleteTextView _actvInFragment;
        public Button _btnContentAlternatives;
        public Button _btnDrugCategoryAlternatives;
        public Button _btnTherapeuticCategoryAlternatives;
        public TextView _txtviewCountListOfAlternatives;
        private Button _btnAddMore;
        public LinearLayout _list;
        private LinearLayout _layoutAlternatives;
        internal EditText _etxtSearch;
        int counter = 1;
        /// <summary>
        /// Every match from the last search, before the list is cut to 25 rows; its count is used
        /// in the "matched" label.
        /// </summary>
        internal List<DrugViewModel> filterdAlternativeSearchList;
        /// <summary>
        /// The whole list that searching and row taps work against: brands, or the alternatives
        /// group last chosen. Being static, it is shared by every instance of this fragment.
        /// </summary>
        public static List<DrugViewModel> listBrands;
        public Button _alternatives;
        private Button _brands;
        /// <summary>
        /// Number of rows currently rendered from the active list.
        /// </summary>
        public int NextIndexToShow;
        public Button _btnalternative;
        public MedicineAdapter _medicineadapter;
        private Android.Views.View v;

        /// <summary>
        /// Builds the view in one of two modes, decided by the type of
        /// PrescribingInfomation.detailInfo: a brand list for prescribed-info details, otherwise
        /// the alternatives view with its three group buttons. Both modes end by filling _list with
        /// at most 25 rows.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Every control below is looked up in this inflated layout, so the view ids must exist
            // in contents_searchbar.
            v = inflater.Inflate(Resource.Layout.contents_searchbar, container, false);

            _list = v.FindViewById(Resource.Id.searchList) as LinearLayout;

            _layoutAlternatives = v.FindViewById(Resource.Id.AlternativesNavigator) as LinearLayout;

            _btnContentAlternatives = v.FindViewById(Resource.Id.buttonContents) as Button;
            _btnDrugCategoryAlternatives = v.FindViewById(Resource.Id.buttonDrugCategory) as Button;
            _btnTherapeuticCategoryAlternatives = v.FindViewById(Resource.Id.buttonTherapeuticCategory) as Button;

            _etxtSearch = v.FindViewById(Resource.Id.txtSearch) as EditText;

            _alternatives = v.FindViewById(Resource.Id.Alternatives) as Button;
            _brands = v.FindViewById(Resource.Id.Brand) as Button;

            _txtviewCountListOfAlternatives = v.FindViewById(Resource.Id.TxtAlternativesCount) as TextView;

            //Set Event Listener
            _btnContentAlternatives.Click += _btnContentAlternatives_Click;
            _btnDrugCategoryAlternatives.Click += _btnDrugCategoryAlternatives_Click;
            _btnTherapeuticCategoryAlternatives.Click += _btnTherapeuticCategoryAlternatives_Click;

            // Shown by default; the alternatives branch hides it again when no group has any
            // entries.
            _layoutAlternatives.Visibility = ViewStates.Visible;

            _etxtSearch.TextChanged += _etxtSearch_TextChanged;

            // Brands mode: the drug's brands become the list and the three group buttons are
            // hidden.
            if (PrescribingInfomation.detailInfo.Type == DetailType.PrescribedInfo)
            {

                var drugPrescribedInfo = PrescribingInfomation.detailInfo as PrescribedInfoViewModel;
                if (drugPrescribedInfo is object)
                {
                    try{
                        listBrands = drugPrescribedInfo.Brands;
                        // Shows at most 25 rows at first; with 40 brands listcount is 25 and
                        // NextIndexToShow becomes 25.
                        int listcount = listBrands.Count > 25 ? 25 : listBrands.Count;
                        NextIndexToShow = listcount;
                        // Only the first 25 entries in list order are taken, and then those are
                        // sorted by DrugName, so the sort does not reach the rest of the list.
                        List<DrugViewModel> listdrug = (listcount == -1) ? new List<DrugViewModel>() : listBrands.GetRange(0, listcount).OrderBy(x => x.DrugName).ToList();
                        _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, listdrug);
                        listType = AlternativeListType.Brands;
                        _brands.Visibility = ViewStates.Visible;
                        _alternatives.Visibility = ViewStates.Gone;
                        // The label counts every brand, not just the rows shown, for example "40
                        // brands found." when 25 rows are visible.
                        _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" brands found.");
                        _btnContentAlternatives.Visibility = ViewStates.Gone;
                        _btnDrugCategoryAlternatives.Visibility = ViewStates.Gone;
                        _btnTherapeuticCategoryAlternatives.Visibility = ViewStates.Gone;

                    }
                    catch(Exception){
                        throw;
                    }
                }
            }
            else
            {//It is drug alternatives 

                try{
                    // Enlarges the "Alternatives" header to 1.2 times its size across the whole
                    // text.
                    var span = new SpannableString("Alternatives");
                    span.SetSpan(new RelativeSizeSpan(1.2f), 0, span.Length(),
                                 SpanTypes.ExclusiveExclusive);
                    _alternatives.SetText(span, TextView.BufferType.Normal);
                    _brands.Visibility = ViewStates.Gone;
                    _alternatives.Visibility = ViewStates.Visible;
                    // Button text sizes follow the size held in MainActivity.fontsiz.
                    _alternatives.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz);
                    string drugCategoryname = PrescribingInfomation.prescribingInfo.DrugCategory;
                    // Each group button shows a short form of its name with "..." appended; names
                    // longer than ten characters are cut to their first ten.
                    var drugCategoryLength = drugCategoryname.Length > 10 ? 10 : drugCategoryname.Length - 1;
                    if (drugCategoryname != null && drugCategoryname != "") {
                        drugCategoryname = drugCategoryname.Substring(0, drugCategoryLength);
                    } else {
                        
                        drugCategoryname = "";
                    }
                    string contentname = PrescribingInfomation.prescribingInfo.Content;
                    var contentLength = contentname.Length > 10 ? 10 : contentname.Length - 1;
                    if(contentname != null && contentname != "") {
                        contentname = contentname.Substring(0, contentLength);
                    } else {
                        
                        contentname = "";
                    }
                    string therapeuticame = PrescribingInfomation.prescribingInfo.TherapeuticCategory;
                    var therapeuticCategoryLength = therapeuticame.Length > 10 ? 10 : therapeuticame.Length - 1;
                    if (therapeuticame != null && therapeuticame != "") {
                        therapeuticame = therapeuticame.Substring(0, therapeuticCategoryLength);
                    } else {
                        
                        therapeuticame = "";
                    }

                    _btnContentAlternatives.Text = contentname + ("...");
                    _btnContentAlternatives.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz);
                    _btnDrugCategoryAlternatives.Text = drugCategoryname + ("...");
                    _btnDrugCategoryAlternatives.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz);
                    _btnTherapeuticCategoryAlternatives.Text = therapeuticame + ("...");
                    _btnTherapeuticCategoryAlternatives.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz);
                }
                catch(Exception e){
                    throw e;
                }

                // A group button is shown only when that group has at least one entry.
                if (PrescribingInfomation.prescribingInfo.ContentAlternatives.Count == 0)
                {
                    _btnContentAlternatives.Visibility = ViewStates.Gone;
                }
                else
                {
                    _btnContentAlternatives.Visibility = ViewStates.Visible;
                }

                if (PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives.Count == 0)
                {
                    _btnDrugCategoryAlternatives.Visibility = ViewStates.Gone;
                }
                else
                {
                    _btnDrugCategoryAlternatives.Visibility = ViewStates.Visible;
                }

                if (PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives.Count == 0)
                {
                    _btnTherapeuticCategoryAlternatives.Visibility = ViewStates.Gone;
                }
                else
                {
                    _btnTherapeuticCategoryAlternatives.Visibility = ViewStates.Visible;
                }

                // The first non-empty group, checked in the order content, drug category,
                // therapeutic category, becomes the starting list and its button is highlighted
                // blue.
                if (PrescribingInfomation.prescribingInfo.ContentAlternatives.Count > 0)
                {

                    listBrands = PrescribingInfomation.prescribingInfo.ContentAlternatives;
                    _btnContentAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorblue);
                    // Label reads as the count, the label_AlternativesText resource, then the full
                    // group name.
                    _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" ") + Resources.GetString(Resource.String.label_AlternativesText) +
                                                                " " + PrescribingInfomation.prescribingInfo.Content;
                }
                else if (PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives.Count > 0)
                {
                    listBrands = PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives;
                    _btnDrugCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorblue);
                    _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" ") + Resources.GetString(Resource.String.label_AlternativesText) +
                                                                     " " + PrescribingInfomation.prescribingInfo.DrugCategory;

                }
                else if (PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives.Count > 0)
                {
                    listBrands = PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives;
                    _btnTherapeuticCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorblue);
                    _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" ") + Resources.GetString(Resource.String.label_AlternativesText) +
                                                                " " + PrescribingInfomation.prescribingInfo.TherapeuticCategory;
                }
                else
                {
                    // With no alternatives in any group, an empty list is used and the whole
                    // navigator is hidden, so no rows are drawn.
                    listBrands = new List<DrugViewModel>();
                    _layoutAlternatives.Visibility = ViewStates.Gone;
                }

                int listcount = listBrands.Count > 25 ? 25 : listBrands.Count;
                NextIndexToShow = listcount;
                List<DrugViewModel> listdrug = (listcount == -1) ? new List<DrugViewModel>() : listBrands.GetRange(0, listcount).OrderBy(x => x.DrugName).ToList();
                _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, listdrug);
                // Set to the content type whichever group was chosen above.
                listType = AlternativeListType.ContentAlternatives;

            }
            // Rows are built directly into the LinearLayout instead of through a ListView. Each
            // view comes from GetView with no view to reuse, and each gets its own click handler.
            _list.RemoveAllViews();
            Android.Views.View item = null;
            for (int i = 0; i < _medicineadapter.Count; i++)
            {
                item = _medicineadapter.GetView(i, null, _list);
                _list.AddView(item);
                item.Click += View_Click;
            }
            _list.Invalidate();


            // Places an ad in the bottom image view when the layout has one.
            var bottomView = v.FindViewById<ImageView>(Resource.Id.bottomAd);
            bottomView?.SetBottomAd();
            
            return v;
        }

        /// <summary>
        /// Filters listBrands against the typed text, redraws up to 25 matching rows, scrolls the
        /// page so the list header sits under the main search bar, and updates the count label.
        /// </summary>
        void _etxtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Saves the label only on the first change after a reset, so it holds the group's own
            // count and not a "matched" count from a previous keystroke.
            if (countToGetText == 1)
            {
                savedCountLabel = _txtviewCountListOfAlternatives.Text;
                countToGetText++;
            }

            string keyword;
            keyword = Convert.ToString(e.Text);
            // Symbols are stripped from both the keyword and the names and everything is
            // lowercased, so punctuation and case do not affect matches.
            keyword = Search.RemoveSymbols(keyword).ToLower();
            
            List<DrugViewModel> list = new List<DrugViewModel>();
            // First tier: drug names that start with the keyword.
            list = listBrands.Where(x => Search.RemoveSymbols(x.DrugName.ToLower()).StartsWith(keyword, StringComparison.OrdinalIgnoreCase)).ToList();
            // Further tiers are added only while there are 25 or fewer matches; with 30
            // name-prefix hits, the company and substring tiers are skipped.
            if (list == null || list.Count < 26)
            {
                var secondList = listBrands.Where(x => Search.RemoveSymbols(x.CompanyName.ToLower()).StartsWith(keyword, StringComparison.OrdinalIgnoreCase));
                // Second tier: company names that start with the keyword, appended after the first
                // tier. Distinct drops entries that are already present, so earlier tiers keep
                // their place at the top.
                list = secondList != null ? list.Concat(secondList).Distinct().ToList() : list;
            }
            if (list == null || list.Count < 26)
            {
                // Third tier: the keyword anywhere in either the drug name or the company name.
                var thirdList = listBrands.Where(x => Search.RemoveSymbols(x.DrugName.ToLower()).Contains(keyword) || Search.RemoveSymbols(x.CompanyName.ToLower()).Contains(keyword));
                list = thirdList != null ? list.Concat(thirdList).Distinct().ToList() : list;
            }

            // The full match list is kept here before it is cut to the rows that will be drawn.
            filterdAlternativeSearchList = list;

            // Only the first 25 matches are drawn; the label below still reports the full count.
            int listcount = list.Count > 25 ? 25 : list.Count;
            list = (listcount == -1) ? new List<DrugViewModel>() : list.GetRange(0, listcount);

            _list.RemoveAllViews();

            _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, list);

            for (int i = 0; i < _medicineadapter.Count; i++)
            {
                Android.Views.View item = _medicineadapter.GetView(i, null, _list);
                _list.AddView(item);
                item.Click += View_Click;
            }
            _list.Invalidate();

            var mainActivity = Activity as MainActivity;
            // Scrolls only when the host is MainActivity and the box is not empty.
            if (mainActivity is object && _etxtSearch.Text != "")
            {
                int[] location = new int[2];

                if (_alternatives.Visibility == ViewStates.Visible)
                {
                    _alternatives.GetLocationOnScreen(location);

                    int searchBarHeight = mainActivity.atSearchBar.Height; 

                    // The scroll distance lifts the header's screen Y position to just below the
                    // main search bar. For example, with the header at 900, a bar height of 150
                    // and a header height of 60, it scrolls by 900 - 150 - 60 - 10 = 680.
                    int mainActivityScrolling = location[1] - searchBarHeight - _alternatives.Height - 10;

                    mainActivity._scrollView.SmoothScrollBy(0, mainActivityScrolling);
                }
                else
                {

                    // The brands header is used when the alternatives header is hidden, with an 18
                    // pixel margin instead of 10.
                    _brands.GetLocationOnScreen(location);

                    int searchBarHeight = mainActivity.atSearchBar.Height;

                    int mainActivityScrolling = location[1] - searchBarHeight - _brands.Height - 18;

                    mainActivity._scrollView.SmoothScrollBy(0, mainActivityScrolling);
                }
            }

            // An empty search puts the saved label back and re-arms saving for the next search.
            if (_etxtSearch.Text == "" || keyword == "")
            {
                _txtviewCountListOfAlternatives.Text = savedCountLabel;
                countToGetText = 1;
                NextIndexToShow = 25;
            }
            else
            {
                NextIndexToShow = list.Count;
                // For example, 12 matches out of 80 entries gives "12/80 matched."
                _txtviewCountListOfAlternatives.Text = filterdAlternativeSearchList.Count.ToString() + "/" + listBrands.Count.ToString() + " " + "matched.";
            }
        }

        

        private bool ischeck;

        public bool check(string s)
        {
            if (s.Length == 1)
            {
                if (counter == 1)
                {
                    ischeck = true;
                    counter++;
                }
                else
                {
                    ischeck = false;
                }
            }
            return ischeck;
        }

        void _btnAddMore_Click(object sender, EventArgs e)
        {
            try
            {
                int lastIndex = _list.ChildCount - 1;

                string _lastSelectedDrugID = (_list.GetChildAt(lastIndex).FindViewById(Resource.Id.BrandName) as TextView).Text;

                int listcount = listBrands.Count > 25 ? 75 : listBrands.Count;

                List<DrugViewModel> list = (listcount == -1) ? new List<DrugViewModel>() : listBrands;
                list = list.Concat(list).ToList();
                list = list.Concat(list).ToList();
                list = list.Concat(list).ToList();


                _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, list);

                Android.Views.View item = null;
                for (int i = 0; i < _medicineadapter.Count; i++)
                {
                    item = _medicineadapter.GetView(i, null, _list);
                    _list.AddView(item);
                    item.Click += View_Click;
                }
                _list.Invalidate();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Switches the list to the content group. The other two button handlers follow the same
        /// steps for their own groups.
        /// </summary>
        void _btnContentAlternatives_Click(object sender, EventArgs e)
        {
            // Highlights the chosen button blue and resets the other two to white.
            _btnContentAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorblue);
            _btnDrugCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorwhite);
            _btnTherapeuticCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorwhite);

            // Clearing the search raises TextChanged, which redraws rows from the previous
            // listBrands; the RemoveAllViews that follows discards them before the new group is
            // drawn.
            _etxtSearch.Text = "";

            _list.RemoveAllViews();

            // Caps the group at 25 rows; here the rows are shown in list order without sorting.
            int _listCount = PrescribingInfomation.prescribingInfo.ContentAlternatives.Count > 25 ? 25 : PrescribingInfomation.prescribingInfo.ContentAlternatives.Count;

            NextIndexToShow = _listCount;

            listBrands = PrescribingInfomation.prescribingInfo.ContentAlternatives;

            List<DrugViewModel> list = (_listCount == -1) ? new List<DrugViewModel>() : PrescribingInfomation.prescribingInfo.ContentAlternatives.GetRange(0, _listCount);

            _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, list);

            listType = AlternativeListType.ContentAlternatives;

            for (int i = 0; i < _medicineadapter.Count; i++)
            {
                Android.Views.View item = _medicineadapter.GetView(i, null, _list);
                _list.AddView(item);
                item.Click += View_Click;
            }
            _list.Invalidate();

            // The label is set after the search box is cleared, so it overwrites the label that
            // TextChanged restored.
            _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" ") + Resources.GetString(Resource.String.label_AlternativesText) + " " + PrescribingInfomation.prescribingInfo.Content;
            // Re-arms label saving so the next search saves this group's label.
            countToGetText = 1;
        }

        /// <summary>
        /// Switches the list to the drug category group, with the same flow as the content handler;
        /// this handler leaves NextIndexToShow unchanged.
        /// </summary>
        void _btnDrugCategoryAlternatives_Click(object sender, EventArgs e)
        {
            _btnContentAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorwhite);
            _btnDrugCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorblue);
            _btnTherapeuticCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorwhite);

            _etxtSearch.Text = "";

            _list.RemoveAllViews();

            int _listCount = PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives.Count > 25 ? 25 : PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives.Count;

            listBrands = PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives;

            List<DrugViewModel> list = (_listCount == -1) ? new List<DrugViewModel>() : PrescribingInfomation.prescribingInfo.DrugCategoryAlternatives.GetRange(0, _listCount);

            _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, list);

            listType = AlternativeListType.DrugCategory;

            for (int i = 0; i < _medicineadapter.Count; i++)
            {
                Android.Views.View item = _medicineadapter.GetView(i, null, _list);
                _list.AddView(item);
                item.Click += View_Click;
            }
            _list.Invalidate();

            _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" ") + Resources.GetString(Resource.String.label_AlternativesText) + " " + PrescribingInfomation.prescribingInfo.DrugCategory;
            countToGetText = 1;
        }

        /// <summary>
        /// Switches the list to the therapeutic category group, with the same flow as the content
        /// handler.
        /// </summary>
        void _btnTherapeuticCategoryAlternatives_Click(object sender, EventArgs e)
        {
            _btnContentAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorwhite);
            _btnDrugCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorwhite);
            _btnTherapeuticCategoryAlternatives.SetBackgroundResource(Resource.Drawable.roundhollowbackgroundcolorblue);

            _etxtSearch.Text = "";

            _list.RemoveAllViews();

            var yPos = ScrollingPositionOfViewONAlternativesButton();


            int _listCount = PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives.Count > 25 ? 25 : PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives.Count;

            NextIndexToShow = _listCount;

            listBrands = PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives;

            List<DrugViewModel> list = (_listCount == -1) ? new List<DrugViewModel>() : PrescribingInfomation.prescribingInfo.TherapeuticCategoryAlternatives.GetRange(0, _listCount);

            _medicineadapter = new MedicineAdapter(MainActivity.ActivityContext, list);

            listType = AlternativeListType.TherapeuticCategory;

            for (int i = 0; i < _medicineadapter.Count; i++)
            {
                Android.Views.View item = _medicineadapter.GetView(i, null, _list);
                _list.AddView(item);
                item.Click += View_Click;
            }
            _list.Invalidate();

           _txtviewCountListOfAlternatives.Text = listBrands.Count.ToString() + (" ") + Resources.GetString(Resource.String.label_AlternativesText) + " " + PrescribingInfomation.prescribingInfo.TherapeuticCategory;
            countToGetText = 1;
        }

        /// <summary>
        /// Returns the on-screen Y coordinate of MainActivity's scroll view. It casts Activity to
        /// MainActivity without a check, so it needs that host.
        /// </summary>
        public int ScrollingPositionOfViewONAlternativesButton()
        {
            int[] location = new int[2];

            var mainActivity = Activity as MainActivity;

            mainActivity._scrollView.GetLocationOnScreen(location);

            return location[1];   
        }

        /// <summary>
        /// Opens the medicine behind a tapped row. The row's text holds the brand name followed by
        /// the company name, so the two are split and used to find the entry in listBrands.
        /// </summary>
        public void View_Click(object sender, System.EventArgs e)
        {
            var sendMedicineBrand = sender as LinearLayout;

            if (sendMedicineBrand is object)
            {
                try{
                    // Relies on the row layout: the row's first child is a LinearLayout whose
                    // first child is the name TextView.
                    var medicineBrandAccount = sendMedicineBrand.GetChildAt(0) as LinearLayout;
                    var txtMedicineBrand = medicineBrandAccount.GetChildAt(0) as TextView;
                    var imgdImage = medicineBrandAccount.GetChildAt(1);

                    // The brand name's length is stored as a tag keyed by the TextView's own id.
                    // For example, the text "Foo 500 Acme" with a tag of 7 gives the brand "Foo
                    // 500" and the company "Acme".
                    var brandNameLength = (int)txtMedicineBrand.GetTag(txtMedicineBrand.Id);
                    var brandname = txtMedicineBrand.Text.Substring(0, brandNameLength).Trim();
                    var companyname = txtMedicineBrand.Text.Substring(brandNameLength).Trim();
                    // Matches on both the brand and the company, because the same brand name can
                    // appear under more than one company.
                    var currentBrand = listBrands.FirstOrDefault(x => x.ExtractBrandName() == brandname && x.CompanyName == companyname);
                    // Finds the searchable item whose Name equals the drug's DrugName; this is
                    // what the host activity opens and records in history.
                    var cvm = CategoryViewModel_Droid.AllSearchables.FirstOrDefault(x => x.Name == currentBrand.DrugName);

                    var mainActivity = Activity as MainActivity;
                    if (mainActivity is object)
                    {
                        // Logs an "alternative_selected" analytics event with the user's phone
                        // number and the chosen drug name before navigating.
                        firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
                        firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                        bundles = new Bundle();
                        bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                        bundles.PutString("Selected_Drug_Name", cvm.Name);
                        firebaseAnalytics.LogEvent("alternative_selected", bundles);
                        // Shows the chosen drug's prescribing information, then scrolls the page
                        // to its top.
                        mainActivity.fragmentOfPrescribingInformaiton(cvm);
                        if(mainActivity._scrollView is object) {
                            mainActivity._scrollView.FullScroll(FocusSearchDirection.Up);
                        }
                        // Any entries after the current one give way to the medicine opened, so
                        // back navigation steps through the medicines the user has viewed.
                        mainActivity.AddNewSelectionToHistory(cvm);
                        // Hides the keyboard, which may still be open from the search box.
                        mainActivity.HideKeyBoard();

                    }
                }
                catch(Exception ex){
                    throw ex;
                }
            }
        }



        void _actvInFragment_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _actvInFragment.Text = "";
        }
    }
}
