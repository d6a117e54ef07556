/*
 * Runs the app's main screen: a three-page pager with bookmarks, a prescribing-info search with
 * back and forward history, and a drug interaction checker whose rows are built by hand from the
 * selected drugs. OnCreate either hands over to the scratch card screen or loads data through
 * LaunchMainActivity and LoadData. LoadData fills the static name arrays, then registers page
 * builders that wire the search bars, drawer and buttons; static flags make each builder inflate
 * its page only on its first call until OnDestroy resets them. Search navigation is the cvmHistory
 * list with cvmCurrentIndex, where -1 means the start layout is shown and -2 raises an exit
 * prompt. The checker is redrawn by calling UpdateInteractions, then BrandAndGenericLayout,
 * InteractionHeader and StringOnInteractionScreen in that order. The font slider, drawer menu,
 * update checks and activity results all feed back into these same methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Net;
using DrawerSample;
using DrugInteractionApp;
using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.Droid.ExtensionMethod;
using DrugInteractionApp.Droid.ViewModel;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Firebase.Analytics;


using DrugInteractionApp.ViewModel;


namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Declaring orientation and screen size changes as handled keeps Android from recreating the
    /// activity on rotation; OnConfigurationChanged runs instead, so the built pages, history and
    /// static fields stay as they are.
    /// </summary>
    [Activity(Label = "CynoTo", Exported = true, Theme = "@android:style/Theme.Holo.Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]


    public class MainActivity : BaseActivity, IScrollViewListener
    {
        /// <summary>
        /// Adapter for the selected-drug expandable list; OnRestoreState and BtnDelete_Click
        /// replace it with a new instance each time they run.
        /// </summary>
        ExpandableDataAdapterTab expandabledataadaptertab;
        /// <summary>
        /// Set to null by the checker page builder; OnRestoreState and BtnDelete_Click set its
        /// adapter.
        /// </summary>
        public static ExpandableListView exdablelistviewDrugAndGeneric;
        FirebaseAnalytics firebaseAnalytics;
        public static ExpandableDataAdapter expandataadapter;
        /// <summary>
        /// The interaction list on the checker page; showKeyBoard passes it as the view that takes
        /// the keyboard.
        /// </summary>
        public static ExpandableListView exlistview;
        public AutoCompleteTextView atSearchBar;
        ScrollView scrollviewOnTab;
        /// <summary>
        /// The drawer, its toggle and its list are static and set during LoadData, so code that
        /// runs before then finds them null; CloseDrawer catches that case.
        /// </summary>
        public static DrawerLayout _drawer;
        public static MyActionBarDrawerToggle _drawerToggle;
        public static ListView _drawerList;
        string[] _ListDrawer;
        ImageView Drawer;

        private DrawerAdapter _drawerAdapter;

        private DrugInteractionApp.DAL.Bookmark bookmarkModel;

        /// <summary>
        /// Default shared preferences, first loaded in LoadData and read again in OnDestroy;
        /// GetSharedPreferencesEditor returns null while this is unset.
        /// </summary>
        public static ISharedPreferences prefs;

        /// <summary>
        /// Text size in sp used by every hand-built row and header. It is zero until LoadData reads
        /// the stored value, which defaults to 14, and the font slider changes it live.
        /// </summary>
        public static int fontsiz = 0;
        View Valsavoview;
        View Bookmarkview;
        View Interactionview;

        Button btnDelete;
        public CheckBox chkboxSelectAll;


        /// <summary>
        /// Cleared when an item opens from the search bar or bookmarks, and set again when back
        /// returns to the start layout.
        /// </summary>
        bool isCheckStartLayout = true;
        /// <summary>
        /// Names offered by the checker search bar, filled by listGetAllDrug from the interaction
        /// search source.
        /// </summary>
        public static string[] interactionDrugNames;
        SearchAdapter searchAdapter;

        ActionBar actionBar;
        public TextView txtSelectnewDrugOrNoInteraction;
        public TextView txtNoBookmark;

        /// <summary>
        /// Listener used for every page change: the class creates a new instance each time, calls
        /// OnPageSelected with the page index and installs it on the pager. OnBackPressed reads its
        /// tabSwitch to decide what back does.
        /// </summary>
        public ViewPageListenerForActionBar viewpage;

        public ViewPager pager;

        /// <summary>
        /// Static reference to the current instance, set first in OnCreate; the bookmark handlers
        /// pass it to FirebaseAnalytics.
        /// </summary>
        public static MainActivity ActivityContext;

        Bundle bundles;

        ImageView _btnBack;
        ImageView _btnForward;
        ImageView _btnBookmark;
        ImageView _btnBackBookmark;
        /// <summary>
        /// Search navigation history in the order items were opened. cvmCurrentIndex points at the
        /// shown entry: -1 means the start layout is visible, and -2 is reached when back is
        /// pressed on the start layout, which raises the exit prompt.
        /// </summary>
        public List<CategoryViewModel> cvmHistory;
        public int cvmCurrentIndex = -1;
        /// <summary>
        /// Item most recently chosen from search, bookmarks or an ad; AddNewSelectionToHistory
        /// appends it.
        /// </summary>
        public CategoryViewModel currentItem;
        LinearLayout _lineatLayoutPrescribingInformation;
        LinearLayout _linearlayoutBackAndForwardButton;
        LinearLayout _layoutBrandAndGeneric;
        LinearLayout _linearLayoutHeaderInteraction;
        LinearLayout _layoutBookmark;
        LinearLayout _linearLayoutHeaderBookmark;
        /// <summary>
        /// Bookmarked items matched from storage at load time. BookmarkLayout draws one row per
        /// entry and the row tags are indexes into this list, so the rows must be redrawn after
        /// every removal.
        /// </summary>
        public List<CategoryViewModel> BookmarkList;
        AutoCompleteTextView _actvSearchBar;
        ValsavoSearchAdapter _valsavoSearchAdapter;
        ValsavoSearchAdapter _recentvalsavoSearchAdapter;
        /// <summary>
        /// All searchable names for the prescribing-info search bar, filled by listOfDrugs before
        /// the pages are built.
        /// </summary>
        public static string[] searchableNames;
        /// <summary>
        /// Recent search picks, oldest first and at most _recentLimit long; stored as a JSON array
        /// under _prefkey and shown newest first.
        /// </summary>
        private List<string> recentItemsName = new List<string>();
        /// <summary>
        /// True at class load and again after OnDestroy. Each page builder inflates its view only
        /// while its flag is true and then clears it, so later calls from the pager return the view
        /// already built.
        /// </summary>
        public static bool IsSelectedLayout = true;
        public static bool IsSelectedLayoutInteraction = true;
        public static bool IsSelectedLayoutBookMark = true;
        /// <summary>
        /// Folder under the documents directory that holds downloaded files; SetTopAd reads ad
        /// images from it.
        /// </summary>
        string folderPath = "";
        string adImageUrl = "";
        LinearLayout _startLayout;
        ImageView _btninteractiononstartlayout;
        public static List<Medicine> _listOfMedicine;
        public ScrollViewExt _scrollView;
        FrameLayout _fragmentListBrand;

        private List<DrugViewModel> filterdListOfBrands;
        private ScrollViewExt scrollview;
        AdViewModel advertisement;
        int adResourceId;
        int topAdHeight;
        int topAdWidth;
        /// <summary>
        /// Passed to SetAsDefaultDataSubset when a country is picked; true only after the user
        /// opened the country list from the drawer.
        /// </summary>
        bool isSelectCountryUserForced = false;

        public static BrandInfoViewModel prescribingInfo;
        /// <summary>
        /// True while the prescribing-info container shows a fragment; OnScrollChanged pages
        /// alternatives only then.
        /// </summary>
        public bool IsCheckLayout = false;
        /// <summary>
        /// Preferences key for the recent list, read by IntializeRecents and written by SaveRecent.
        /// </summary>
        string _prefkey = "recent_items";
        int _recentLimit = 50;
        /// <summary>
        /// Last transaction that added a prescribing-info fragment; once it is non-null, a previous
        /// fragment exists and is removed before the next one is added.
        /// </summary>
        FragmentTransaction ft;
        PrescribingInfomation fragmetOfPrescribingInformation;
        SeekBar seek;
        TextView txtfontsize;
        CompanyBrandsAdapter companyBrandsAdapter;
        MedicineAdapter medicineAdapter;

        AlertDialog.Builder alterDialogue;
        private List<DataSubsetViewModel_Droid> listOfCountries;
        AlertDialog alert;
        PopUpCountriesAdapter _popUpCountriesAdapter;
        TextView nameTextView, genericTextView, _tvinteractioncounter;
        ImageView _imageviewBrand, _removeimageview;
        LinearLayout Dylinearlayout, Dylinearlayoutchildview, Bylinearlayout, Bylinearlayoutchildview, brandAndGeneric, DylinearlayoutInteraction;
        public LinearLayout _layoutChildInteraction;
        LinearLayout DyFrstBrndAndGenlayout, DyScndBrndAndGenlayout;
        /// <summary>
        /// Search bar text just before its latest change. When an item is picked it still holds
        /// what the user had typed, which the analytics event uses to tell a search from a recent
        /// pick.
        /// </summary>
        String searchText = "";
        int countInteraction;
        TextView txtReference;
        bool IsInteractionshown = false;
        private static string _fileName = "DrugInteraction.db";
        public static string noInteraction = "No Interaction";

        /// <summary>
        /// OnCreate is async void, so Android regains control at the first await; the update check,
        /// the keyboard mode change and the analytics call run only after LaunchMainActivity
        /// completes.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            try
            {
                // Set before anything else, so handlers that use ActivityContext find this
                // instance.
                ActivityContext = this;
                
                DeviceManager deviceManager = new DeviceManager();
                
                // The window is kept from resizing for the keyboard while the pages are built; the
                // later call replaces the whole input mode with StateVisible.
                Window.SetSoftInputMode(SoftInput.AdjustNothing);

                // Without downloaded data the activity hands over to the scratch card screen. With
                // data it builds the main screen and may start a background update check.
                if (AppProfileViewModel.GetProfile().IsDataExist)
                {
                    await LaunchMainActivity();
                    if (DataUpdateManager.IsUpdateCheckRequired(CurrentAppVersion))
                    {
                        // Not awaited: UpdateDataSilently waits 15 seconds on its own before
                        // checking, so OnCreate carries on at once.
                        UpdateDataSilently(false);
                    }
                }
                else
                {
                    Android.Util.Log.Info("CynoTo", "Main Activity: No data exist. - Redirecting to Scratch Card");
                    // The rest of OnCreate still runs after this call, so the start-up analytics
                    // event is logged on both paths.
                    LaunchActivity(typeof(ScratchCardActivity), null);
                }
                Window.SetSoftInputMode(SoftInput.StateVisible);

                ////Create and get the singleton instance of FirebaseAnalytics
                firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

                //GA Custom event
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                // Every analytics event in this class carries the registered phone number from the
                // profile under the same parameter name.
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                firebaseAnalytics.LogEvent("application_started", bundles);
            }
            catch (Exception ex)
            {
                // msg stays empty, so the popup shows only the generic exit text before the
                // exception is rethrown.
                var msg = "";
             
                PopUp("Error", string.Format("Error: {0}{1}Application has to exit.", msg, System.Environment.NewLine));
                throw ex;
            }

        }



        /// <summary>
        /// Called by ScrollViewExt on each scroll change. It appends the next page of up to 15
        /// alternatives once the user scrolls down far enough to reach the last row's count label.
        /// </summary>
        public void OnScrollChanged(ScrollViewExt scrollView, int x, int y, int oldx, int oldy)
        {

            try
            {

                // Paging applies only while a prescribing-info fragment is shown and the scroll
                // moved down, that is, y grew.
                if (IsCheckLayout)
                {
                    if (y > oldy && scrollView != null)
                    {
                        if (fragmetOfPrescribingInformation.fragmet != null)
                        {
                            // With no rows yet, the last index is -1 and nothing is loaded.
                            var childCount = fragmetOfPrescribingInformation.fragmet._list.ChildCount;
                            var lastChildCount = childCount - 1;

                            if (lastChildCount != -1)
                            {
                                
                                var lastRow = fragmetOfPrescribingInformation.fragmet._list.GetChildAt(lastChildCount);
                                var alternativesList = fragmetOfPrescribingInformation.fragmet._list;

                                var lastRowCountLabel = (lastRow.FindViewById(Resource.Id.alternativeInfoCountTextView)) as TextView;
                                int[] location = new int[2];
                                // location[1] is the on-screen Y of the last row's count label; paging
                                // starts once the scroll offset reaches it.
                                lastRowCountLabel.GetLocationOnScreen(location);

                         


                               
                                // Same as y >= location[1]: the scroll offset is compared with the
                                // label's screen position.
                                if (y > location[1] || y == location[1])
                                {
                                    List<DrugViewModel> brands;
                                    // While the fragment's search box holds text, pages come from
                                    // its filtered list; otherwise they come from the full brand
                                    // list. NextIndexToShow must therefore refer to whichever list
                                    // is active.
                                    if (fragmetOfPrescribingInformation.fragmet._etxtSearch.Text != "")
                                    {
                                        brands = fragmetOfPrescribingInformation.fragmet.filterdAlternativeSearchList;
                                    }
                                    else
                                    {
                                        brands = SearchBarAndAlternatives.listBrands;
                                    }
                                    var nextIndex = fragmetOfPrescribingInformation.fragmet.NextIndexToShow;
                                    var listTodisplay = new List<DrugViewModel>();
                                    // Pages hold at most 15 rows. Example: 40 brands with
                                    // NextIndexToShow at 15 leave 25, which is capped to 15, so
                                    // rows 15 to 29 are added and the index becomes 30. The next
                                    // scroll adds the last 10 and sets 40; after that
                                    // remainingCount is 0 and nothing happens.
                                    var remainingCount = brands.Count - nextIndex;

                                    if (remainingCount > 0)
                                    {
                                        if (remainingCount > 15)
                                        {
                                            remainingCount = 15;
                                            listTodisplay = brands.GetRange(nextIndex, remainingCount);
                                            fragmetOfPrescribingInformation.fragmet.NextIndexToShow = nextIndex + remainingCount;
                                            // The count label is redrawn only after a full page of
                                            // 15.
                                            fragmetOfPrescribingInformation.fragmet._txtviewCountListOfAlternatives.Invalidate();
                                        }
                                        else
                                        {

                                            listTodisplay = brands.GetRange(nextIndex, remainingCount);
                                            fragmetOfPrescribingInformation.fragmet.NextIndexToShow = nextIndex + remainingCount;
                                        }
                                        ScrollingViews(alternativesList, listTodisplay);
                                    }
                                }
                            }
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                // Any failure during paging is shown as a popup instead of escaping the scroll
                // handler.
                PopUp("Error Message", ex.Message, "OK");
            }

        }

        /// <summary>
        /// Runs on rotation instead of an activity restart (see the attribute). A new drawer
        /// adapter is built from DrawerList only when one already exists, which is after the
        /// checker page has been built.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (_drawerAdapter != null)
            {
                _drawerAdapter = new DrawerAdapter(this, DrawerList());
                _drawerAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Appends one view per item to the given layout instead of using a list view, so rows stay
        /// inside the outer scroll view. Each call adds this page to the fragment's adapter, so it
        /// holds every row shown, which the font size handler later redraws from.
        /// </summary>
        public async void ScrollingViews(LinearLayout alternativesLayout, List<DrugViewModel> listtoDisplay)
        {
            // The adapter receives the page first, so its Count already includes the new rows when
            // the loop below reads it.
            fragmetOfPrescribingInformation.fragmet._medicineadapter._items.AddRange(listtoDisplay);

            View itemView = null;

            // The loop covers only the rows just appended. Example: the adapter held 15 and 15 are
            // added, so Count is 30 and i runs from 15 to 29.
            for (int i = fragmetOfPrescribingInformation.fragmet._medicineadapter.Count - listtoDisplay.Count; i < fragmetOfPrescribingInformation.fragmet._medicineadapter.Count; i++)
            {
                itemView = fragmetOfPrescribingInformation.fragmet._medicineadapter.GetView(i, null, alternativesLayout);
                           
                alternativesLayout.AddView(itemView);
                // Each row gets the fragment's click handler, the same one attached when the font
                // size handler rebuilds the rows.
                itemView.Click += fragmetOfPrescribingInformation.fragmet.View_Click;
            }
            alternativesLayout.Invalidate();
        }


        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Chooses between subset selection and loading. When the subset id is zero, several
        /// subsets open the country list, while a single subset becomes the default and the
        /// activity is relaunched.
        /// </summary>
        private async Task LaunchMainActivity()
        {
            // Stored so the update check in OnCreate can compare against the current version.
            CurrentAppVersion = AppProfileViewModel.ApplicationVersion;

            if (Database.DataSubsetId == 0)
            {
                if (DataSubsetViewModel_Droid.AllSubsets != null && DataSubsetViewModel_Droid.AllSubsets.Count > 1)
                {
                    SelectCountryPopUp();
                }
                else
                {
                    DataSubsetViewModel_Droid.AllSubsets.FirstOrDefault().SetAsDefaultDataSubset(false);
                    RelaunchActivity();
                }
            }
            else
            {
                try
                {
                    // When a start-up message is shown, loading waits until that dialog is
                    // dismissed; otherwise it starts at once.
                    var alert = ShowStartUpMessage();
                    if (alert == null)
                    {
                        await LoadData();
                    }
                    else {
                        alert.DismissEvent += async (s, e) =>
                        {
                            await LoadData();
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Failures while launching show a popup with the exception message.
                    PopUp("Error", "On Launching: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Fetches drug names, fills the search arrays, sets the layout, loads bookmarks and
        /// preferences, then registers the three page builders and the tabs. The order matters: the
        /// builders read searchableNames, interactionDrugNames, BookmarkList, prefs and fontsiz,
        /// and all of these are set before pager.Adapter is assigned.
        /// </summary>
        private async Task LoadData()
        {
            
            // The progress dialog stays up until just before SetContentView, after the name arrays
            // are ready.
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Loading Data", true);          

            ConsoleLogger.Output.Info("Getting Drug Names only");
            var result = await DrugViewModel_Droid.GetDrugNamesAsync();
                   
            // Category loading runs on a thread pool thread while this method continues; it is not
            // awaited here.
            var categoriesLoadTask = Task.Run(() =>{
                return CategoryViewModel_Droid.LoadDataAsync();
            });

            // All screen setup depends on the drug name fetch succeeding.
            if (result.IsSuccessful)
            {
                this.ActionBar.Hide();
                await listOfDrugs();

                // interactionDrugNames stays null when no drugs were loaded; that case is only
                // logged.
                if (DrugViewModel.AllDrugs != null)
                    listGetAllDrug();
                else
                {
                    ConsoleLogger.Output.Error("DrugViewModel_Droid.AllDrugs is NULL");
                }

                // The selection starts empty; RestoreStateAsync near the end of this method fills
                // it from saved state.
                DrugViewModel.SelectedDrugs = new System.Collections.ObjectModel.ObservableCollection<DrugViewModel>();
               
                progressDialog.Hide();
                progressDialog.Dismiss();
                SetContentView(Resource.Layout.CategoryViewLayout);
                
                // Free-data users get the free data popup. Paid users see an expiry warning only
                // when the profile says one is due, with the day count taken from the out
                // parameter.
                if (AppProfileViewModel.IsFreeData())
                {
                    FreeDataPopUp();
                }
                else
                {
                    int days;
                    if (AppProfileViewModel.IsExpiryPromptRequired(out days))
                    {
                        var message = string.Format("Your subscription for Complete data will expire in {0} day(s).", days);
                        PopUp("Subscription Expiry", message);
                    }
                }

                // HtmlDirectory from the string resources names the folder inside the app's
                // documents directory.
                folderPath = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                    this.GetString(Resource.String.HtmlDirectory));

                prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                // The font size defaults to 14 sp when none was saved.
                fontsiz = prefs.GetInt("FontSize", 14);
                cvmHistory = new List<CategoryViewModel>();


                // The dataset name UAE is shown in full; other names are shown as stored.
                string selectedDataSubset = AppProfileViewModel.SelectedDataSubset.DatasetName == "UAE" ? "United Arab Emirates" : AppProfileViewModel.SelectedDataSubset.DatasetName;
                string data = string.Format("CynoTo Interaction Checker - {0}", selectedDataSubset);
                SpannableString headingPIC = new SpannableString(data);
                // Characters 0 to 11 cover the word "CynoTo" at the start of the heading,
                // which is shown in yellow; the whole heading is bold.
                headingPIC.SetSpan(new ForegroundColorSpan(Color.Yellow), 0, 11, SpanTypes.ExclusiveExclusive);
                // headingPIC is captured by the checker page builder below, which sets it as that
                // page's heading.
                headingPIC.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, headingPIC.Length(), SpanTypes.ExclusiveExclusive);
                BookmarkList = new List<CategoryViewModel>();

                bookmarkModel = new DrugInteractionApp.DAL.Bookmark();
                // Stored bookmarks are ids. Each id is matched to the first searchable with that
                // id, and ids with no match are left out of BookmarkList.
                foreach (var item in bookmarkModel.GetAll())
                {
                    var bookmarkitems = DrugInteractionApp.Droid.ViewModel.CategoryViewModel_Droid.AllSearchables.FirstOrDefault(x => x.Id == item);
                    if (bookmarkitems != null)
                    {
                        BookmarkList.Add(bookmarkitems);
                    }

                }

                // Opening, sliding or dragging the drawer hides the soft keyboard.
                _drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                if (_drawer != null)
                {
                    _drawer.DrawerSlide += _drawer_DrawerSlide;
                    _drawer.DrawerOpened += _drawer_DrawerOpened;
                    _drawer.Drag += _drawer_Drag;

                }
                _drawerList = FindViewById<ListView>(Resource.Id.drawer);
                _ListDrawer = Resources.GetStringArray(Resource.Array.NavigationDrawer);
                // Tabs mode is set on the action bar that was hidden above; the tabs added below
                // mirror the pager's three pages.
                ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

                pager = FindViewById<ViewPager>(Resource.Id.pager);


                // Page builders are added in order: index 0 is bookmarks, 1 the prescribing-info
                // search and 2 the interaction checker. The tab order and every OnPageSelected
                // index in this class follow that order.
                var adaptor = new GenericFragmentPagerAdaptor(SupportFragmentManager);


                adaptor.AddFragmentView(delegate (LayoutInflater i, ViewGroup v, Bundle b)
                {


                    // On later calls the flag is false, and the view inflated the first time is
                    // returned.
                    if (IsSelectedLayoutBookMark)
                    {
                        Bookmarkview = i.Inflate(Resource.Layout.CategoryBookMarkLayout, v, false);


                        var normalSearchBar = Bookmarkview.FindViewById<AutoCompleteTextView>(Resource.Id.actvBookmarkSearchBar);

                        Bookmarkview.FindViewById<ScrollView>(Resource.Id.svfragmentept);

                        txtNoBookmark = Bookmarkview.FindViewById<TextView>(Resource.Id.txtNoBookmark);

                        _layoutBookmark = Bookmarkview.FindViewById<LinearLayout>(Resource.Id.llBookmarkstitemsdetails);

                        // The checker page builder assigns the same field from its own layout;
                        // whichever builder runs last decides which container InteractionHeader
                        // fills.
                        _linearLayoutHeaderInteraction = Bookmarkview.FindViewById<LinearLayout>(Resource.Id.actssctdetails);
                        _btnBackBookmark = Bookmarkview.FindViewById(Resource.Id.picsbbackbutton) as ImageView;

                        _btnBackBookmark.Click += _btnBackBookmark_Click;

                        // Touching the bookmark page's search bar moves to the search page and
                        // focuses that page's own search bar.
                        normalSearchBar.Touch += _SearchbarBookmark_Click;
                        txtNoBookmark.Text = Resources.GetString(Resource.String.txtNoBookmark);

                        string selectedDataSubsetinBookMark = AppProfileViewModel.SelectedDataSubset.DatasetName == "UAE" ? "United Arab Emirates" : AppProfileViewModel.SelectedDataSubset.DatasetName;
                        string datainBookMarkHeader = string.Format("CynoTo Prescribing Info - {0}", selectedDataSubsetinBookMark);

                        SpannableString headingBookmark = new SpannableString(datainBookMarkHeader);
                        headingBookmark.SetSpan(new ForegroundColorSpan(Color.Yellow), 0, 11, SpanTypes.ExclusiveExclusive);
                        headingBookmark.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, headingBookmark.Length(), SpanTypes.ExclusiveExclusive);



                        // Draws rows for the bookmarks loaded earlier in LoadData.
                        BookmarkLayout();
                        IsSelectedLayoutBookMark = false;
                    }
                    return Bookmarkview;
                });

                adaptor.AddFragmentView(delegate (LayoutInflater i, ViewGroup v, Bundle b)
                {

                    // Builds the search page once: search bar, start layout, history buttons and
                    // the scroll view that drives paging.
                    if (IsSelectedLayout)
                    {
                        Valsavoview = i.Inflate(Resource.Layout.DrugCategoryLayout, v, false);
                        _linearlayoutBackAndForwardButton = Valsavoview.FindViewById(Resource.Id.llbackandforwardbuttonslayout) as LinearLayout;
                        _lineatLayoutPrescribingInformation = Valsavoview.FindViewById(Resource.Id.layoutPrescribingInformation) as LinearLayout;
                        TextView txtHaedingofPIC = Valsavoview.FindViewById(Resource.Id.pictxtheading) as TextView;
                        _actvSearchBar = Valsavoview.FindViewById(Resource.Id.actvSearchBar) as AutoCompleteTextView;
                        _fragmentListBrand = Valsavoview.FindViewById(Resource.Id.fragmentbrands) as FrameLayout;
                        _startLayout = Valsavoview.FindViewById(Resource.Id.startLayout) as LinearLayout;

                        if (_startLayout != null)
                        {
                            var _ibStartBottomAdImage = _startLayout.FindViewById<ImageView>(Resource.Id.bottomAd);
                            if (_ibStartBottomAdImage != null)
                            {
                                // The start layout's bottom ad is set with no activity, and its
                                // click handler does nothing.
                                _ibStartBottomAdImage.SetBottomAd(null);
                                _ibStartBottomAdImage.Click += (object s, EventArgs e) => { return; };
                            }
                        }

                        _btninteractiononstartlayout = Valsavoview.FindViewById(Resource.Id.btninteractiononstartlayout) as ImageView;
                        _btninteractiononstartlayout.Click += _btninteractiononstartlayout_Click;

                        ImageView _btnDrawer = Valsavoview.FindViewById(Resource.Id.btnDrawer) as ImageView;
                        _btnDrawer.Click += OptionButton_Click;
                        _scrollView = Valsavoview.FindViewById(Resource.Id.svsearchwithalternatis) as ScrollViewExt;
                        // Registers this activity for scroll callbacks, which OnScrollChanged uses
                        // for paging.
                        _scrollView.setScrollViewListener(this);

                        // Suggestions span the full screen width and appear after the first typed
                        // character.
                        _actvSearchBar.DropDownWidth = this.Resources.DisplayMetrics.WidthPixels;
                        _actvSearchBar.Threshold = 1;
                        // Two adapters share the search bar: one with every searchable name and
                        // one with recent picks. The text and click handlers swap between them.
                        _valsavoSearchAdapter = new ValsavoSearchAdapter(this);
                        _recentvalsavoSearchAdapter = new ValsavoSearchAdapter(this);

                        ConsoleLogger.Output.Info("Assigning Array List");
                        ConsoleLogger.Output.Info("Array List Count: " + (searchableNames == null ? "NULL" : searchableNames.Length.ToString()));
                        // searchableNames is filled by listOfDrugs before the pager is set up; it can
                        // be null if loading produced nothing, which is logged above.
                        _valsavoSearchAdapter.OriginalItems = searchableNames;
                        // Records the text before each edit. When an item is picked, the bar still
                        // holds the typed text at this point; for a pick from the empty bar it
                        // holds an empty string.
                        _actvSearchBar.BeforeTextChanged += delegate (object y, Android.Text.TextChangedEventArgs d)
                        {
                            searchText = _actvSearchBar.Text;
                        };
                        _actvSearchBar.Adapter = _valsavoSearchAdapter;

                        _actvSearchBar.ItemClick += _actvSearchBar_ItemClick;
                        _actvSearchBar.Click += _actvSearchBar_Click;
                        _actvSearchBar.AfterTextChanged += _actvSearchBar_AfterTextChanged;
                        _actvSearchBar.BeforeTextChanged += _actvSearchBar_BeforeTextChanged;

                        // Loads recent picks from preferences before the recents adapter receives
                        // them.
                        IntializeRecents();

                        // Stored oldest first here; the handlers that show recents pass a reversed
                        // copy.
                        _recentvalsavoSearchAdapter.OriginalItems = recentItemsName.ToArray();

                        IsSelectedLayout = false;
                        _btnBack = Valsavoview.FindViewById(Resource.Id.btnBack) as ImageView;
                        _btnForward = Valsavoview.FindViewById(Resource.Id.btnForward) as ImageView;
                        _btnBookmark = Valsavoview.FindViewById(Resource.Id.bookmarkbuton) as ImageView;
                        // The back and forward buttons step through cvmHistory; the bookmark
                        // button shows the bookmark page.
                        _btnBack.Click += _btnBack_Click;
                        _btnForward.Click += _btnForward_Click;
                        _btnBookmark.Click += _btnBookmark_Click;


                        string selectedDataSubsetInPage = AppProfileViewModel.SelectedDataSubset.DatasetName == "UAE" ? "United Arab Emirates" : AppProfileViewModel.SelectedDataSubset.DatasetName;
                        string datainSelectedPage = string.Format("CynoTo Prescribing Info - {0}", selectedDataSubsetInPage);
                        SpannableString heading = new SpannableString(datainSelectedPage);
                        heading.SetSpan(new ForegroundColorSpan(Color.Yellow), 0, 11, SpanTypes.ExclusiveExclusive);
                        heading.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, heading.Length(), SpanTypes.ExclusiveExclusive);

                        txtHaedingofPIC.SetText(heading, TextView.BufferType.Normal);
                    }

                    return Valsavoview;
                });

                adaptor.AddFragmentView(delegate (LayoutInflater i, ViewGroup v, Bundle b)
                {

                    // Builds the checker page once and wires its search bar, drawer icon and
                    // drawer menu.
                    if (IsSelectedLayoutInteraction)
                    {

                        Interactionview = i.Inflate(Resource.Layout.DrugInteractionCheckerLayout, v, false);

                        atSearchBar = Interactionview.FindViewById<AutoCompleteTextView>(Resource.Id.atSearchBar);


                        scrollviewOnTab = Interactionview.FindViewById<ScrollView>(Resource.Id.svsearchwithalternatis);


                        exlistview = Interactionview.FindViewById<ExpandableListView>(Resource.Id.exlistdruginteraction);


                        _layoutBrandAndGeneric = Interactionview.FindViewById<LinearLayout>(Resource.Id.llbrandandgenericlayout);


                        _linearLayoutHeaderInteraction = Interactionview.FindViewById<LinearLayout>(Resource.Id.actssctdetails);

                        // A NavigateButton view carrying an ad image is added to the header
                        // container; InteractionHeader later clears that container and adds a new
                        // one after the interaction rows.
                        LayoutInflater inflater = GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
                        if (inflater != null)
                        {
                            View navigateButtonView = inflater.Inflate(Resource.Layout.NavigateButton, null);
                            ImageView _btntopAdImageInDrugInteractionCheckerLayout = navigateButtonView.FindViewById<ImageView>(Resource.Id.imgBtnVideoStart);
                            if (_btntopAdImageInDrugInteractionCheckerLayout != null)
                            {
                                _btntopAdImageInDrugInteractionCheckerLayout.SetBottomAd(this);
                                _btntopAdImageInDrugInteractionCheckerLayout.Click += (object o, EventArgs d) =>
                                {
                                     return;
                                };
                            }

                            _linearLayoutHeaderInteraction.AddView(navigateButtonView);
                        }

                        _linearlayoutBackAndForwardButton = Interactionview.FindViewById<LinearLayout>(Resource.Id.llbackandforwardbuttonslayout);


                        txtSelectnewDrugOrNoInteraction = Interactionview.FindViewById<TextView>(Resource.Id.tvSelectNewDrugOrNoInteraction);


                        TextView txtHaedingofPICInInteraction = Interactionview.FindViewById(Resource.Id.pictxthdginintrctnpage) as TextView;
                        txtHaedingofPICInInteraction.SetText(headingPIC, TextView.BufferType.Normal);

                        Drawer = Interactionview.FindViewById<ImageView>(Resource.Id.btnDrawerFInInteractionTab);
                        Drawer.Click += Drawer_Click;
                        // The prompt starts with the add-medicine text; StringOnInteractionScreen
                        // adjusts it once the selection is restored.
                        txtSelectnewDrugOrNoInteraction.Text = this.Resources.GetString(Resource.String.txtAddMedicine);
                        atSearchBar.DropDownWidth = this.Resources.DisplayMetrics.WidthPixels;
                        // Same settings as the search page: suggestions after one character, at
                        // full screen width.
                        atSearchBar.Threshold = 1;

                        searchAdapter = new SearchAdapter(this);
                        // interactionDrugNames holds the drug names from listGetAllDrug, which runs before
                        // this page is built.
                        searchAdapter.OriginalItems = interactionDrugNames;
                        atSearchBar.Adapter = searchAdapter;
                        // These start null; BtnDelete_Click and OnRestoreState use
                        // exdablelistviewDrugAndGeneric and chkboxSelectAll.
                        btnDelete = null;

                        exdablelistviewDrugAndGeneric = null;
                        chkboxSelectAll = null;
                        DrugViewModel.SelectedDrugs.CollectionChanged += DrugViewModel_Droid_SelectedDrugs_CollectionChanged;

                        // The drawer menu is filled only here, so menu items respond once the
                        // checker page has been built.
                        _drawerAdapter = new DrawerAdapter(this, DrawerList());

                        _drawerList.Adapter = _drawerAdapter;
                        _drawerList.ItemClick += OnMenuItemSelected;

                        IsSelectedLayoutInteraction = false;
                        // The keyboard's action key shows Done; picking a suggestion adds the drug
                        // through InteractionItemClicked.
                        atSearchBar.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                        atSearchBar.ItemClick += InteractionItemClicked;

                    }


                    return Interactionview;

                });
                pager.Adapter = adaptor;

                viewpage = new ViewPageListenerForActionBar(ActionBar);

                pager.SetOnPageChangeListener(viewpage);

                ActionBar.AddTab(pager.GetViewPageTab(this.ActionBar, "Bookmark", this));


                ActionBar.AddTab(pager.GetViewPageTab(this.ActionBar, "Valsavo", this));

                ActionBar.AddTab(pager.GetViewPageTab(this.ActionBar, "Drug", this));

                // The app opens on the search page.
                viewpage.OnPageSelected(1);

                // The toggle links the drawer to the action bar icon; opening or closing the
                // drawer rebuilds the options menu.
                _drawerToggle = new MyActionBarDrawerToggle
                (this,
                 _drawer,
                           Resource.Drawable.ic_drawer,
                     Resource.String.drawer_open,
                     Resource.String.drawer_close
                      );
                _drawerToggle.DrawerClosed += (o, args) =>
                {
                    this.InvalidateOptionsMenu();
                };
                _drawerToggle.DrawerOpened += (o, args) =>
                {

                    this.InvalidateOptionsMenu();

                };

                _drawer.SetDrawerListener(_drawerToggle);

                await DrugViewModel.RestoreStateAsync();
                // The checker page is built at the pager's first layout; the selection is drawn on
                // it after that.
                pager.Post(new Action(() =>
                {
                    // UpdateInteractions must run first, because the layout, header and prompt all
                    // read FilteredInteractions and SelectedDrugs.
                    InteractionViewModel_Droid.UpdateInteractions();
                    BrandAndGenericLayout();
                    InteractionHeader();
                    StringOnInteractionScreen();
                }));


            }


        }

        private void _drawer_Drag(object sender, View.DragEventArgs e)
        {
            HideKeyBoard();
        }

        private void _drawer_DrawerOpened(object sender, DrawerLayout.DrawerOpenedEventArgs e)
        {
            HideKeyBoard();
        }

        private void _drawer_DrawerSlide(object sender, DrawerLayout.DrawerSlideEventArgs e)
        {
            HideKeyBoard();
        }

        /// <summary>
        /// The start layout's interaction button logs its analytics event, moves to the checker
        /// page and sets the checker prompt for the current selection.
        /// </summary>
        private void _btninteractiononstartlayout_Click(object sender, EventArgs e)
        {
            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

            firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            bundles = new Bundle();
            bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
            bundles.PutString("Screen", "Main");
            firebaseAnalytics.LogEvent("drug_interaction_btn_clicked", bundles);

            viewpage = new ViewPageListenerForActionBar(ActionBar);
            viewpage.OnPageSelected(2);
            pager.SetOnPageChangeListener(viewpage);

            StringOnInteractionScreen();
        }
        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Steps back through history. Example: with history [A, B] at index 1, back shows A at
        /// index 0, back again shows the start layout at -1, and a third back reaches -2 and asks
        /// to exit; Cancel restores -1.
        /// </summary>
        private void _btnBack_Click(object sender, EventArgs e)
        {
            try
            {

                cvmCurrentIndex--;

                if (cvmCurrentIndex == -2)
                {
                    var alertd = new AlertDialog.Builder(this);
                    AlertDialog exitConfirmAlert = alertd.Create();
                    exitConfirmAlert.SetTitle("Application Exit");
                    exitConfirmAlert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                    exitConfirmAlert.SetMessage("Are you sure you want to exit");

                    exitConfirmAlert.SetButton2("Cancel", (s, ev) =>
                    {
                        cvmCurrentIndex = -1;
                        exitConfirmAlert.Dismiss();
                    });
                    exitConfirmAlert.SetButton("OK", (s, ev) =>
                    {
                        LaunchAndroidHomeScreen();
                    });

                    
                    exitConfirmAlert.Show();

                }
                else if (cvmCurrentIndex == -1)
                {
                    HideTopAd();
                    _startLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    var cvm = cvmHistory.ElementAt(cvmCurrentIndex);

                    // After stepping back from an entry, that entry still lies ahead, so forward
                    // is shown.
                    _btnForward.Visibility = ViewStates.Visible;
                    fragmentOfPrescribingInformaiton(cvm);
                }
            }
            catch (Exception)
            {
                // Any failure leaves the index at 0.
                cvmCurrentIndex = 0;
            }
        }

        /// <summary>
        /// Steps forward through history. An index below -1, left over from a dismissed exit
        /// prompt, is first raised to -1. Example: with history [A, B], forward at -1 shows A and
        /// sets 0, while at index 1 forward does nothing.
        /// </summary>
        private void _btnForward_Click(object sender, EventArgs e)
        {
            try
            {

                if (cvmCurrentIndex < -1)
                {
                    cvmCurrentIndex = -1;
                }


                if (cvmCurrentIndex < (cvmHistory.Count - 1))
                {
                    cvmCurrentIndex++;

                    var cvm = cvmHistory.ElementAt(cvmCurrentIndex);


                    // The start layout is hidden before the item's fragment is shown.
                    _startLayout.Visibility = ViewStates.Gone;
                    fragmentOfPrescribingInformaiton(cvm);
                }
            }
            catch (Exception ex)
            {
                // Errors show a dialog that names the forward button.
                var alert = new AlertDialog.Builder(Android.App.Application.Context).Create();
                alert.SetTitle("Error Message");
                alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                alert.SetMessage(ex.Message + "\n Error On Forward Button" + "\n MainActivity clas");
                alert.SetButton("ok", delegate (object s, DialogClickEventArgs ev)
                {
                    return;
                });
                alert.Show();
            }
        }

        /// <summary>
        /// Handles a touch on the bookmark page's search bar: logs the event, moves to the search
        /// page, hides the top ad, shows the start layout, focuses the search bar and raises the
        /// keyboard. Failures are ignored.
        /// </summary>
        private void _SearchbarBookmark_Click(object sender, EventArgs e)
        {
            try
            {
                firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                firebaseAnalytics.LogEvent("searchbar_bookmarkbtn_clicked", bundles);

                viewpage = new ViewPageListenerForActionBar(ActionBar);
                viewpage.OnPageSelected(1);
                pager.SetOnPageChangeListener(viewpage);
                HideTopAd(null);
                _startLayout.Visibility = ViewStates.Visible;

                _actvSearchBar.RequestFocus();
                showKeyBoard();

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Back on the bookmark page returns to the search page.
        /// </summary>
        private void _btnBackBookmark_Click(object sender, EventArgs e)
        {
            try
            {

                viewpage = new ViewPageListenerForActionBar(ActionBar);
                viewpage.OnPageSelected(1);
                pager.SetOnPageChangeListener(viewpage);

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Redraws BookmarkList before moving to page 0, so the bookmark rows match the list's
        /// current contents.
        /// </summary>
        private void _btnBookmark_Click(object sender, EventArgs e)
        {
            try
            {

                BookmarkLayout();
                viewpage = new ViewPageListenerForActionBar(ActionBar);
                viewpage.OnPageSelected(0);
                pager.SetOnPageChangeListener(viewpage);
            }
            catch (Exception)
            {

            }
        }

        private void OptionButton_Click(object sender, EventArgs e)
        {
            HideKeyBoard();
            _drawer.OpenDrawer(_drawerList);
        }

        private void Pager_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            HideKeyBoard();
        }

        /// <summary>
        /// Reads the recent list stored by SaveRecent as a JSON string array. With no stored key,
        /// the list stays empty.
        /// </summary>
        private void IntializeRecents()
        {

            if (Preferences.ContainsKey(_prefkey))
            {
                var products = JsonConvert.DeserializeObject<List<string>>(Preferences.Get(_prefkey, "").ToString());
                recentItemsName = products.Select(p => p).ToList();
            }
        }

        /// <summary>
        /// Keeps each name once, newest last, with at most _recentLimit (50) entries. A repeated
        /// name moves to the end, and a new name is appended while there is room; when the list is
        /// full, the oldest entry at index 0 is dropped first. Example: with 50 entries, picking a
        /// new X removes entry 0 and appends X, leaving 50.
        /// </summary>
        private void SaveRecent(string itemName)
        {
            if (recentItemsName.Contains(itemName))
            {
                recentItemsName.Remove(itemName);
                recentItemsName.Add(itemName);
            }
            else if (recentItemsName.Count < _recentLimit)
            {
                recentItemsName.Add(itemName);
            }
            else
            {
                recentItemsName.RemoveAt(0);
                recentItemsName.Add(itemName);
            }


            // The whole list is rewritten to preferences on each pick.
            var json = new Newtonsoft.Json.Linq.JArray(recentItemsName);
            Preferences.Set(_prefkey, json.ToString());
        }

        /// <summary>
        /// When the bar is cleared and recents exist, the recents adapter is swapped in and opened
        /// newest first. Example: stored [A, B, C] shows C, B, A.
        /// </summary>
        public void _actvSearchBar_AfterTextChanged(object sender, EventArgs e)
        {
            if (_actvSearchBar.Text == "" && recentItemsName.Count > 0)
            {
                var recentArray = recentItemsName.ToArray();
                Array.Reverse(recentArray);
                _recentvalsavoSearchAdapter.OriginalItems = recentArray;

                _actvSearchBar.Adapter = _recentvalsavoSearchAdapter;
                _actvSearchBar.ShowDropDown();
            }
        }

        /// <summary>
        /// On the first character typed into an empty bar, the full-name adapter is restored, so
        /// typing filters all names rather than only recents.
        /// </summary>
        public void _actvSearchBar_BeforeTextChanged(object sender, EventArgs e)
        {
            if (_actvSearchBar.Text == "")
            {
                _actvSearchBar.Adapter = _valsavoSearchAdapter;
            }
        }

        /// <summary>
        /// Tapping the empty bar shows recents the same way clearing it does.
        /// </summary>
        public void _actvSearchBar_Click(object sender, EventArgs e)
        {
            if (_actvSearchBar.Text == "" && recentItemsName.Count > 0)
            {
                var recentArray = recentItemsName.ToArray();
                Array.Reverse(recentArray);
                _recentvalsavoSearchAdapter.OriginalItems = recentArray;

                _actvSearchBar.Adapter = _recentvalsavoSearchAdapter;
                _actvSearchBar.ShowDropDown();
            }
        }

        /// <summary>
        /// Opens the picked item. The name is matched exactly against all searchables, and the pick
        /// is logged and saved to recents. A synonym is then replaced by the category it points to,
        /// and the item is pushed onto history and shown.
        /// </summary>
        public void _actvSearchBar_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // While navigation is disabled, a pick does nothing at all, not even saving to
            // recents.
            if (IsDisableNavigation())
                return;

            var actv = sender as AutoCompleteTextView;
            var selectedName = actv.Text;

            // The first searchable with this exact name wins. With no match, currentItem is null,
            // the type check below throws, and the catch sets the index to -1.
            currentItem =
                CategoryViewModel_Droid.AllSearchables.FirstOrDefault(x => x.Name == selectedName);

            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

            firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            bundles = new Bundle();
            bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
            bundles.PutString("Search_Text", searchText);
            bundles.PutString("Selected_Drug", selectedName);

            // SelectType is Recent when the pick came from the empty bar's recent items.
            if (string.IsNullOrEmpty(searchText))
            {
                bundles.PutString("SelectType", "Recent");
            }
            else
            {
                bundles.PutString("SelectType", "Search");
            }


            // Recent_Count is read before SaveRecent adds this pick.
            bundles.PutString("Recent_Count", recentItemsName.Count.ToString());
            bundles.PutString("Item_type", currentItem?.Type.ToString());
            firebaseAnalytics.LogEvent("drug_searched", bundles);

            // Saved before the synonym is resolved, so recents hold the name as the user picked
            // it.
            SaveRecent(selectedName);
            try
            {

                if (currentItem.Type == CategoryType.ContentTitleSynonym)
                {
                    var drugAsGenericBrand = currentItem.SynonymCategory;
                    if (drugAsGenericBrand != null) //Search might be selected as DrugAsBrand
                    {
                        currentItem = drugAsGenericBrand;
                    }
                }

                // The start layout is hidden and the suggestions closed before the item is shown.
                _startLayout.Visibility = ViewStates.Gone;
                _actvSearchBar.DismissDropDown();
                AddNewSelectionToHistory(currentItem);

                fragmentOfPrescribingInformaiton(currentItem);
                HideKeyBoard();
                isCheckStartLayout = false;

                // The scroll view is reset to the top for the new item.
                if (_scrollView != null)
                {
                    _scrollView.ScrollTo(0, 0);
                }
                _valsavoSearchAdapter = new ValsavoSearchAdapter(this);
                _valsavoSearchAdapter.OriginalItems = searchableNames;
                // Passing false clears the text without running the suggestion filter.
                _actvSearchBar.SetText("", false);

            }
            catch (Exception)
            {
                // On failure the index returns to -1, which stands for the start layout.
                cvmCurrentIndex = -1;
            }

        }
        /// <summary>
        /// After the base handling, an open drawer is closed and the method returns. Otherwise, on
        /// the search page back walks history like the back button, and on any other page it
        /// returns to the search page.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();

            if (_drawer != null && _drawer.IsDrawerOpen((int)GravityFlags.Start))
            {
                CloseDrawer();
                return;
            }

            if (viewpage != null)
            {


                if (viewpage.tabSwitch == TabsSwitching.SecondTab)
                {


                    cvmCurrentIndex--;

                    if (cvmCurrentIndex == -2)
                    {
                        var alertd = new AlertDialog.Builder(this);
                        AlertDialog exitConfirmAlert = alertd.Create();
                        exitConfirmAlert.SetTitle("Application Exit");
                        exitConfirmAlert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                        exitConfirmAlert.SetMessage("Are you sure you want to exit");

                        exitConfirmAlert.SetButton2("OK", (s, ev) =>
                        {
                            LaunchAndroidHomeScreen();

                        });
                        exitConfirmAlert.SetButton("Cancel", (s, ev) =>
                        {
                            cvmCurrentIndex = -1;
                            exitConfirmAlert.Dismiss();
                        });
                        exitConfirmAlert.Show();
                        return;
                    }

                    // At -1 the start layout is shown again and the top ad is hidden.
                    if (cvmCurrentIndex == -1)
                    {
                        HideTopAd();
                        _startLayout.Visibility = ViewStates.Visible;
                        isCheckStartLayout = true;

                        return;
                    }
                    else
                    {
                        try
                        {
                            var cvm = cvmHistory.ElementAt(cvmCurrentIndex);

                            _btnForward.Visibility = ViewStates.Visible;
                            fragmentOfPrescribingInformaiton(cvm);
                        }
                        catch (Exception)
                        {
                            // If the history entry cannot be read, the index falls back to -1.
                            cvmCurrentIndex = -1;

                        }
                    }



                }
                else
                {
                    TabSwitch(TabsSwitching.SecondTab);
                }
            }



        }

        /// <summary>
        /// Maps tab names to page indexes: SecondTab is 1, ThirdTab is 2 and FourthTab is 0;
        /// FirstTab does nothing.
        /// </summary>
        public void TabSwitch(TabsSwitching tabs)
        {
            switch (tabs)
            {
                case TabsSwitching.FirstTab:
                    break;
                case TabsSwitching.SecondTab:

                    viewpage = new ViewPageListenerForActionBar(ActionBar);

                    viewpage.OnPageSelected(1);
                    pager.SetOnPageChangeListener(viewpage);
                    break;
                case TabsSwitching.ThirdTab:

                    viewpage = new ViewPageListenerForActionBar(ActionBar);

                    viewpage.OnPageSelected(2);
                    pager.SetOnPageChangeListener(viewpage);
                    break;
                case TabsSwitching.FourthTab:

                    viewpage = new ViewPageListenerForActionBar(ActionBar);

                    viewpage.OnPageSelected(0);
                    pager.SetOnPageChangeListener(viewpage);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Replaces the shown fragment with one for the given item and picks its container. Brands
        /// and content titles that are not brandwise go in the prescribing-info container, which
        /// turns on scroll paging through IsCheckLayout. Brandwise content titles and all other
        /// types go in the brands list container, with paging off.
        /// </summary>
        public void fragmentOfPrescribingInformaiton(CategoryViewModel currentItem)
        {
            if (IsDisableNavigation())
                return;

            // The top ad is chosen for the item before its fragment is shown.
            SetTopAd(currentItem);

            // ft is null only before the first fragment, so from the second call on the previous
            // fragment is removed in its own transaction.
            if (ft != null) FragmentManager.BeginTransaction().Remove(fragmetOfPrescribingInformation).Commit();
            fragmetOfPrescribingInformation = new PrescribingInfomation(currentItem);

            ft = FragmentManager.BeginTransaction();

            if (currentItem.Type == CategoryType.Brand)
            {
                _lineatLayoutPrescribingInformation.Visibility = ViewStates.Visible;
                ft.Add(Resource.Id.fragmnetprescribinginfo, fragmetOfPrescribingInformation);
                _fragmentListBrand.Visibility = ViewStates.Gone;
                IsCheckLayout = true;
            }
            else if (currentItem.Type == CategoryType.ContentTitle)
            {
                if (currentItem.IsBrandwise().IsBrandwise)
                {
                    _fragmentListBrand.Visibility = ViewStates.Visible;
                    _lineatLayoutPrescribingInformation.Visibility = ViewStates.Gone;
                    ft.Add(Resource.Id.fragmentbrands, fragmetOfPrescribingInformation);
                    IsCheckLayout = false;
                }
                else
                {
                    _lineatLayoutPrescribingInformation.Visibility = ViewStates.Visible;
                    ft.Add(Resource.Id.fragmnetprescribinginfo, fragmetOfPrescribingInformation);
                    _fragmentListBrand.Visibility = ViewStates.Gone;
                    IsCheckLayout = true;
                }

            }
            else
            {
                _fragmentListBrand.Visibility = ViewStates.Visible;
                _lineatLayoutPrescribingInformation.Visibility = ViewStates.Gone;
                ft.Add(Resource.Id.fragmentbrands, fragmetOfPrescribingInformation);
                IsCheckLayout = false;
            }

            ft.Commit();
        }

        /// <summary>
        /// Shows the ad chosen for the item above its details, or hides the ad view when there is
        /// no ad or no image file. Nothing happens when the layout has no ad view. The ad is kept
        /// in advertisement for LauchAdBrand.
        /// </summary>
        private void SetTopAd(CategoryViewModel currentItem)
        {

            ImageView _topAdImage = FindViewById<ImageView>(Resource.Id.topAdInBrandDetail);

            advertisement = AdViewModel.GetAd(currentItem);
            if (_topAdImage != null)
            {
                if (advertisement != null)
                {
                    adImageUrl = Path.Combine(folderPath, advertisement.FileName);

                    // If the file exists but does not decode, the view keeps whatever it showed
                    // before.
                    if (File.Exists(adImageUrl))
                    {
                        Bitmap imgBitmap = BitmapFactory.DecodeFile(adImageUrl);

                        if (imgBitmap != null)
                        {
                            // The height comes from GetHeightForDevice, and the width keeps the
                            // bitmap's aspect ratio with a minimum of 1 pixel. Example: a 600 by
                            // 100 bitmap with a device height of 50 gives a width of 50 × 6 = 300.
                            topAdHeight = imgBitmap.GetHeightForDevice(this);

                            var topAdImageWidth = Math.Max(1, (int)(topAdHeight * ((float)imgBitmap.Width / imgBitmap.Height)));

                            Bitmap cropedTopadBitmap = Bitmap.CreateScaledBitmap(imgBitmap, topAdImageWidth, topAdHeight, false);

                            _topAdImage.SetMaxHeight(topAdHeight);
                            _topAdImage.SetMinimumHeight(topAdHeight);

                            _topAdImage.Visibility = ViewStates.Visible;

                            _topAdImage.SetImageBitmap(cropedTopadBitmap);

                            // Removing the handler before adding it leaves exactly one click
                            // handler, however many times an ad is set.
                            _topAdImage.Click -= LauchAdBrand;
                            _topAdImage.Click += LauchAdBrand;

                        }
                    }
                    else
                    {
                        HideTopAd(_topAdImage);


                    }
                }
                else
                {
                    HideTopAd(_topAdImage);
                }
            }


        }

        /// <summary>
        /// Hides the top ad. With no view passed, it looks the view up, and it does nothing when
        /// the view is not in the layout.
        /// </summary>
        private void HideTopAd(ImageView adImage = null)
        {
            if (adImage == null)
            {
                adImage = FindViewById<ImageView>(Resource.Id.topAdInBrandDetail);
            }

            if (adImage != null)
            {
                adImage.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// A top ad click opens the brand whose id and company id match the ad and pushes it onto
        /// history. If no brand matches, nothing happens.
        /// </summary>
        private void LauchAdBrand(object sender, EventArgs e)
        {
            if (advertisement != null)
            {
                var brand = DrugInteractionApp.ViewModel.CategoryViewModel.Brands.FirstOrDefault(x => x.Id == advertisement.BrandId && x.CompanyId == advertisement.CompanyId);
                if (brand != null)
                {
                    AddNewSelectionToHistory(brand);

                    //GA Custom event
                    firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

                    firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                    bundles = new Bundle();
                    bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber); //UserPhoneNumber GA Custom Dimension
                    bundles.PutString("Ad_Placement", "Top");
                    bundles.PutString("Ad_ContentId", brand.Id.ToString());
                    firebaseAnalytics.LogEvent("ad_clicked", bundles);

                    fragmentOfPrescribingInformaiton(brand);


                }
            }
        }

        /// <summary>
        /// Drops any forward entries after the current index, then appends the item and moves the
        /// index to it. Example: history [A, B, C] at index 0 and a new pick D gives [A, D] at
        /// index 1; from the start layout at -1, the whole list is dropped and D becomes index 0.
        /// Forward is made visible each time.
        /// </summary>
        internal void AddNewSelectionToHistory(CategoryViewModel brand)
        {
            currentItem = brand;
            _btnForward.Visibility = ViewStates.Visible;
            if (cvmCurrentIndex + 1 != cvmHistory.Count)
            {
                var start = cvmCurrentIndex + 1;
                var count = (cvmHistory.Count - start);
                if (count > 0)
                {
                    cvmHistory.RemoveRange(cvmCurrentIndex + 1, (cvmHistory.Count - start));
                }
            }
            cvmHistory.Add(currentItem);
            cvmCurrentIndex++;
        }

        /// <summary>
        /// Adds a new alternatives fragment into its container. The local ft hides the field of the
        /// same name, so the removal logic in fragmentOfPrescribingInformaiton is not affected.
        /// </summary>
        public void listOfAlternatives()
        {
            var alternativesFragment = new SearchBarAndAlternatives();
            var ft = FragmentManager.BeginTransaction();

            ft.Add(Resource.Id.layfragoflist, alternativesFragment);

            ft.Commit();
        }

        private void _listBrandsOfCompany_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = filterdListOfBrands.ElementAt(e.Position);
            var cvm = CategoryViewModel_Droid.AllSearchables.FirstOrDefault(x => x.Name == item.DrugName);

        }
        private void OnWait()
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
            View view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).
                       Inflate(Resource.Layout.FontSizeDialog, null);
            dialog.SetView(view);
            AlertDialog alert = dialog.Create();
            alert.SetMessage("This is a set message");
            alert.SetButton("ok", delegate (object s, DialogClickEventArgs ev)
            {
                return;
            });
            alert.Show();
        }

        /// <summary>
        /// Runs the drawer item whose text matches. The update line, whose text holds a date or the
        /// update-available label, is first mapped to Update. Help &amp; Usage and Font Size run at
        /// any time; other items run only when no download is in progress, and otherwise the drawer
        /// just closes. The case labels must match the strings built by DrawerList.
        /// </summary>
        private async void OnMenuItemSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                ListView currentview = sender as ListView;

                // Items are plain strings from DrawerList, so the label text itself is the key.
                string stritem = Convert.ToString(currentview.GetItemAtPosition(e.Position));
                currentview.Selected = false;

                if (stritem.Contains("Last Checked") || stritem.Contains(Resources.GetString(Resource.String.updateAvailable)))
                {
                    stritem = "Update";
                }

                if (new string[] { "Help & Usage", "Font Size" }.Contains(stritem) || !IsDownloadInProgress())
                {
                    switch (stritem)
                    {
                        case "Help & Usage":

                            LaunchFAQs();
                            break;
                        case "Reset Application":
                            {
                                ResetApplicationWithConfirmation(true);
                                break;
                            }
                        case "Font Size":
                            {
                                ShowFontSizeDialog();
                                break;
                            }

                        case "Subscribe to Data":
                            {
                                LaunchScratchCardActivity();
                                break;
                            }
                        case "Change Cell Number":
                            {
                                LaunchChangePhoneNumber();
                                break;
                            }
                        case "Exit":
                            CloseDrawer();
                            ExitApplication();
                            break;
                        case "Select Country":
                            CloseDrawer();
                            isSelectCountryUserForced = true;
                            // Opened from the drawer, the country list can be cancelled, and the
                            // choice is marked as user forced.
                            SelectCountryPopUp(true);
                            break;
                        case "Update":                            
                            await UpdateData();                            
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    CloseDrawer();
                }
            }
            catch (Exception ex)
            {
                PopUp("Error Message", ex.Message + "\n Drawer Itemclick", "OK");
            }

        }

        /// <summary>
        /// Uses the ResetApplication request code, so an OK result from the phone change screen
        /// resets the app in OnActivityResult.
        /// </summary>
        private void LaunchChangePhoneNumber()
        {
            CloseDrawer();

            Intent intent = new Intent(this, typeof(ChangePhoneNumberActivity));
            StartActivityForResult(intent, (int)ActivityResult.ResetApplication);
        }

        private void LaunchScratchCardActivity()
        {
            CloseDrawer();

            Intent intent = new Intent(this, typeof(ScratchCardActivity));
            // The Cancel extra is passed when the scratch card screen is opened from the drawer;
            // the launch from OnCreate passes none.
            intent.PutExtra("Cancel", "Cancel");
            StartActivity(intent);
        }

        /// <summary>
        /// Opens the help page with a view intent, handled by whichever app the system picks.
        /// </summary>
        private void LaunchFAQs()
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("http://faq.example/Product/FAQMobile");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        /// <summary>
        /// Opens the font slider dialog. The slider position is (fontsiz - 10) × 10, so 14 sp
        /// starts at 40, and Seek_ProgressChanged maps it back. The size applies live, but only OK
        /// writes it to preferences, so closing the dialog another way keeps the new size only
        /// until the stored value is read again.
        /// </summary>
        private void ShowFontSizeDialog()
        {
            CloseDrawer();

            var editor = GetSharedPreferencesEditor();

            int seekFontSize = (fontsiz - 10) * 10;

            alterDialogue = new AlertDialog.Builder(this);
            var view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).
                       Inflate(Resource.Layout.FontSizeDialog, null);


            alterDialogue.SetView(view);
            alert = alterDialogue.Create();
            alert.SetTitle("Font Size");

            seek = view.FindViewById<SeekBar>(Resource.Id.sbSizeSlider);
            txtfontsize = view.FindViewById<TextView>(Resource.Id.textfontsize);
            // The handler is attached before the position is set, so a starting value that differs
            // from the slider's current one already triggers a redraw.
            seek.ProgressChanged += Seek_ProgressChanged;
            seek.Progress = seekFontSize;
            alert.SetButton("ok", delegate (object s, DialogClickEventArgs ev)
            {
                if (editor != null)
                {
                    editor.PutInt("FontSize", fontsiz);
                    editor.Commit();
                }
                alert.Dismiss();
            });
            alert.Show();
        }

        /// <summary>
        /// Returns null when prefs has not been loaded yet or Edit fails; callers check for null.
        /// </summary>
        private static ISharedPreferencesEditor GetSharedPreferencesEditor()
        {
            ISharedPreferencesEditor editor = null;
            try
            {
                editor = prefs.Edit();
            }
            catch { }
            return editor;
        }

        /// <summary>
        /// Builds the drawer item texts in display order: an empty first entry, then Select Country
        /// only when there is more than one subset, the update line, Font Size, and Change Cell
        /// Number only for paid data. Help &amp; Usage, Reset Application, Subscribe to Data and
        /// Exit follow, with the registration text last. OnMenuItemSelected compares against these
        /// texts.
        /// </summary>
        public List<string> DrawerList(bool isUpdateAvailable = false)
        {
            var lastUpdateCheckDate = AppProfileViewModel.LastUpdateCheckDate;
            // The update line shows the update-available label when asked for it, and otherwise
            // the last check date as day/month/year.
            var lastUpdateText = isUpdateAvailable ?
                Resources.GetString(Resource.String.updateAvailable) :
                string.Format("Last Checked {0}", lastUpdateCheckDate.ToString("dd/MM/yyyy"));

            var drawerItems = new List<string>();
            listOfCountries = DataSubsetViewModel_Droid.AllSubsets;

            drawerItems.Add("");
            if (listOfCountries.Count > 1)
                drawerItems.Add("Select Country");
            drawerItems.Add(lastUpdateText);
            drawerItems.Add("Font Size");
            if (!AppProfileViewModel.IsFreeData())
                drawerItems.Add("Change Cell Number");
            drawerItems.Add("Help & Usage");
            drawerItems.Add("Reset Application");
            drawerItems.Add("Subscribe to Data");
            drawerItems.Add("Exit");

            var expiryDate = AppProfileViewModel.ExpiryDate;
            var monthName = string.Format("{0} {1}, {2}", expiryDate.ToString("MMM"), expiryDate.Day, expiryDate.Year);
            // No expiry line is added when the date is DateTime.MinValue or MaxValue.
            var expiryText = expiryDate != DateTime.MinValue && expiryDate != DateTime.MaxValue ?
                string.Format("{1}Subscription Expiry: {0}", monthName, System.Environment.NewLine) : "";

            // The format skips argument 1; the line break comes from expiryText, which starts with
            // one.
            var registeredPhone = string.Format("You are registered with: {0}{2}", AppProfileViewModel.PhoneNumber
                , System.Environment.NewLine, expiryText);

            // Without an expiry line, a line break is inserted before the phone number so the text
            // still spans two lines; with one, the number stays beside the label and the expiry
            // takes the second line.
            if (string.IsNullOrEmpty(expiryText))
            {
                registeredPhone = registeredPhone.Insert(registeredPhone.IndexOf(AppProfileViewModel.PhoneNumber), System.Environment.NewLine);
            }

            drawerItems.Add(registeredPhone);

            return drawerItems;
        }

        /// <summary>
        /// Lists the data subsets in a dialog with the current one preselected. At launch the
        /// dialog cannot be cancelled, so a subset must be picked; _countries_ItemClick handles the
        /// choice.
        /// </summary>
        private void SelectCountryPopUp(bool isCancelable = false)
        {
            AlertDialog.Builder alterDialogue = new AlertDialog.Builder(this);
            var view = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).
                Inflate(Resource.Layout.PopUpCountrySelectionWindow, null);
            alterDialogue.SetView(view);
            alert = alterDialogue.Create();
            alert.SetTitle("");
            alert.SetCancelable(isCancelable);

            var countriesListView = view.FindViewById(Resource.Id.lvCountries) as ListView;
            this.listOfCountries = DataSubsetViewModel_Droid.AllSubsets;
            _popUpCountriesAdapter = new PopUpCountriesAdapter(this, this.listOfCountries);
            countriesListView.Adapter = _popUpCountriesAdapter;
            countriesListView.ChoiceMode = ChoiceMode.Single;
            // FindIndex returns -1 when the current subset id is not in the list, and the
            // selection marker is then not set.
            var selectedCountryIndex = this.listOfCountries.FindIndex(x => x.DataSubsetId == Database.DataSubsetId);
            if (selectedCountryIndex != -1)
            {
                countriesListView.SetSelector(Resource.Drawable.SelectionBgPatternForCountryBorder);
                countriesListView.SetSelection(selectedCountryIndex);
            }

            countriesListView.HapticFeedbackEnabled = true;
            countriesListView.ItemClick += _countries_ItemClick;
            alert.Show();
        }

        /// <summary>
        /// Checks for a data update on request. Unless the result demands a reset, a successful
        /// check prepares a download action; when phone verification is required, the verification
        /// screen opens and the download is left to its result in OnActivityResult. An unsuccessful
        /// check informs the user when forced, or reloads the main screen otherwise. A required
        /// reset goes through ResetApplicationWithProgress.
        /// </summary>
        private async Task UpdateData(bool isUserForced = true, bool isMultiThreadedPossible = true)
        {
            CloseDrawer();
            var checkUpdateProgress = ProgressDialog.Show(this, "Update", "Checking for update.", true);

            var updateAvailableResult = await DataUpdateManager
                 .IsUpdateAvailable(BaseActivity.IsSIMChanged, isMultiThreadedPossible);


            if (updateAvailableResult.ActionDetail != RequiredAction.ResetApplication)
            {
                checkUpdateProgress.Hide();
                checkUpdateProgress.Dismiss();
                if (updateAvailableResult.IsSuccessful)
                {
                    var verifyAction = new ActionToPerform();
                    verifyAction.SetAction(true, "", RequiredAction.DownloadData, false);
                    var isVerificationRequired = false;
                    if (updateAvailableResult.IsVerificationRequired)
                    {

                        isVerificationRequired = true;
                        VerifyPhoneNumberVC(null, null, null);

                    }

                    // Passing true for a pending verification makes SelectRequiredAction skip the
                    // download.
                    SelectRequiredAction(verifyAction, isVerificationRequired, false);

                }
                else if (isUserForced)
                {
                    if (string.IsNullOrWhiteSpace(updateAvailableResult.Error))
                    {
                        CloseDrawer();
                        // With no update, the drawer is rebuilt with the last-checked text instead
                        // of the update-available label.
                        _drawerAdapter = new DrawerAdapter(this, DrawerList(false));
                        _drawerList.Adapter = _drawerAdapter;
                        _drawerAdapter.NotifyDataSetChanged();
                        PopUp("Update", "Data is already updated.");
                    }
                    else
                    {
                        PopUp("Error", updateAvailableResult.Error);
                    }
                }
                else
                {
                    await LaunchMainActivity();
                }
            }
            else
            {
                checkUpdateProgress.Hide();
                checkUpdateProgress.Dismiss();
                ResetApplicationWithProgress(isMultiThreadedPossible, "Resetting Application", updateAvailableResult.Error);
            }
        }

        /// <summary>
        /// Failures, such as a drawer that is not set up yet, are logged and otherwise ignored.
        /// </summary>
        private void CloseDrawer()
        {
            try
            {
                _drawer.CloseDrawers();
            }
            catch (Exception ex)
            {
                ConsoleLogger.Output.Error(ex.Message);
            }
        }

        /// <summary>
        /// Shows a non-cancellable alert with the error. OK runs ResetApplication on a thread pool
        /// thread behind a progress dialog, then closes both dialogs back on the UI thread.
        /// </summary>
        private void ResetApplicationWithProgress(bool isMultiThreadedPossible, string title, string error)
        {
            var builder = new AlertDialog.Builder(this);
            var alert = builder.Create();
            alert.SetTitle(title);
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetMessage(error);
            alert.SetCancelable(false);
            alert.SetButton("Ok", async (s, ev) =>
            {
                var progressDialog = ProgressDialog.Show(this, "Application Reset.", error, true, false);
                progressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);

                await Task.Run(() =>
                {
                    ResetApplication(isMultiThreadedPossible);
                });

                this.RunOnUiThread(() =>
                {
                    progressDialog.Hide();
                    progressDialog.Dismiss();
                    alert.Dismiss();
                });
            });
            alert.Show();
        }

        /// <summary>
        /// Gets a download token for this device and the selected dataset, then starts the native
        /// download with it. The optional progress dialog covers only the token request; a failed
        /// request shows its error.
        /// </summary>
        private async Task DownloadDataAsync(string title = "Downloading", bool isShowProgressDialog = true)
        {
            ConsoleLogger.Output.Info("Starting download for Update");
            ProgressDialog downloadDataProgress = null;
            if (isShowProgressDialog)
            {
                downloadDataProgress = ProgressDialog.Show(this, title, "Please be patient.\nIt may take few minutes.", true);
            }

            var deviceManager = new DeviceManager();
            var deviceId = deviceManager.GetDeviceId();
            var prof = AppProfileViewModel.GetProfile();
            var tokenActionResult = await DataDownloadManager.GetDownloadToken(deviceId, prof.SelectedDatasetId);

            downloadDataProgress?.Hide();
            downloadDataProgress?.Dismiss();
            if (tokenActionResult.IsSuccessful)
            {
                DownloadDataNative(DataDownloadManager.DownloadToken, prof.SelectedDatasetId, prof.SelectedDataSubsetId, isShowProgressDialog: isShowProgressDialog);
            }
            else
            {
                PopUp("Error", tokenActionResult.Error);
            }
        }

        #region start layout

        /// <summary>
        /// Choosing a different subset makes it the default and relaunches the activity; choosing
        /// the current one just closes the dialog.
        /// </summary>
        private void _countries_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = listOfCountries.ElementAt(e.Position);
            if (item != null && item.DataSubsetId != Database.DataSubsetId)
            {
                item.SetAsDefaultDataSubset(isSelectCountryUserForced);
                RelaunchActivity();
            }
            else
            {
                alert.Dismiss();

            }

        }


        #endregion
        /// <summary>
        /// Maps the slider to a size in sp with integer division, fontsiz = progress / 10 + 10.
        /// Example: 0 gives 10, 45 gives 14 and 99 gives 19. The checker rows and headers are
        /// rebuilt, and the open prescribing-info fragment has its texts resized and its
        /// alternatives rows rebuilt.
        /// </summary>
        private void Seek_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            try
            {

                fontsiz = (e.Progress / 10) + 10;

                txtfontsize.SetTextSize(ComplexUnitType.Sp, fontsiz);

                BrandAndGenericLayout();
                InteractionHeader();
                if (fragmetOfPrescribingInformation != null)
                {
                    if (fragmetOfPrescribingInformation._fragmentDetails.Visibility == ViewStates.Visible)
                    {
                        fragmetOfPrescribingInformation._txtBrandName.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        fragmetOfPrescribingInformation._txtContents.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        fragmetOfPrescribingInformation._txtDosageDetails.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        fragmetOfPrescribingInformation._txtDrugCategory.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        fragmetOfPrescribingInformation._txtThrepateicCategory.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        // Each header view has an id equal to its index and its content is the
                        // next child, so the loop reaches both, the header by id and the content
                        // by position.
                        for (int i = 0; i < PrescribingInfomation.detailInfo.PrescribedInfoHeaders.Count; i++)
                        {
                            var headerView = (fragmetOfPrescribingInformation._linearLayoutTextView.FindViewById(i) as TextView);
                            headerView.SetTextSize(ComplexUnitType.Sp, fontsiz);

                            int headerIndex = fragmetOfPrescribingInformation._linearLayoutTextView.IndexOfChild(headerView);

                            var contentView = fragmetOfPrescribingInformation._linearLayoutTextView.GetChildAt(headerIndex + 1) as TextView;

                            contentView.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        }

                        fragmetOfPrescribingInformation.fragmet._alternatives.SetTextSize(ComplexUnitType.Sp, fontsiz);

                        fragmetOfPrescribingInformation.fragmet._btnContentAlternatives.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        fragmetOfPrescribingInformation.fragmet._btnDrugCategoryAlternatives.SetTextSize(ComplexUnitType.Sp, fontsiz);
                        fragmetOfPrescribingInformation.fragmet._btnTherapeuticCategoryAlternatives.SetTextSize(ComplexUnitType.Sp, fontsiz);

                        // Rows are rebuilt from the adapter, which holds every page added by
                        // ScrollingViews, so pages already loaded stay loaded.
                        if (fragmetOfPrescribingInformation.fragmet._list != null)
                        {
                            fragmetOfPrescribingInformation.fragmet._list.RemoveAllViews();
                            View myView = null;
                            for (int i = 0; i < fragmetOfPrescribingInformation.fragmet._medicineadapter.Count; i++)
                            {

                                myView = fragmetOfPrescribingInformation.fragmet._medicineadapter.GetView(i, null, fragmetOfPrescribingInformation.fragmet._list);
                                fragmetOfPrescribingInformation.fragmet._list.AddView(myView);
                                myView.Click += fragmetOfPrescribingInformation.fragmet.View_Click;
                            }
                            fragmetOfPrescribingInformation.fragmet._list.Invalidate();
                        }

                    }

                    // The company brands list is told to redraw while it is visible.
                    if (fragmetOfPrescribingInformation.companyBrandsAdapter != null)
                        if (fragmetOfPrescribingInformation._companyBrands.Visibility == ViewStates.Visible)
                        {
                            fragmetOfPrescribingInformation._txtComanyNameForBrand.SetTextSize(ComplexUnitType.Sp, fontsiz);
                            fragmetOfPrescribingInformation.companyBrandsAdapter.NotifyDataSetChanged();
                        }
                }

            }

            catch (Exception ex)
            {
                PopUp("Error Message", ex.Message + "/n Seek Progress Changed", "OK");
            }
        }

        private void DrugViewModel_Droid_SelectedDrugs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// The drawer icon on the checker page returns to the search page.
        /// </summary>
        private void Drawer_Click(object sender, EventArgs e)
        {
            viewpage = new ViewPageListenerForActionBar(ActionBar);
            viewpage.OnPageSelected(1);
            pager.SetOnPageChangeListener(viewpage);
        }

        /// <summary>
        /// Resets the page flags so a new instance inflates its pages again, saves the drug
        /// selection and stores counterToExpandInteraction as 1.
        /// </summary>
        protected override void OnDestroy()
        {
            MainActivity.IsSelectedLayout = true;
            MainActivity.IsSelectedLayoutBookMark = true;
            MainActivity.IsSelectedLayoutInteraction = true;
            DrugViewModel.SaveState();
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);

            ISharedPreferencesEditor editor = GetSharedPreferencesEditor();
            editor?.PutInt("counterToExpandInteraction", 1);
            editor?.Commit();

            base.OnDestroy();
        }

        /// <summary>
        /// Recomputes interactions for a restored selection, sets fresh adapters on both lists and
        /// expands every interaction group. The prompt is hidden when any interaction exists.
        /// </summary>
        public void OnRestoreState()
        {

            if (DrugViewModel.SelectedDrugs.Count != 0)
            {

                InteractionViewModel_Droid.UpdateInteractions();



                expandabledataadaptertab = new ExpandableDataAdapterTab(this);

                exdablelistviewDrugAndGeneric.SetAdapter(expandabledataadaptertab);



                expandataadapter = new ExpandableDataAdapter(this);

                exlistview.SetAdapter(expandataadapter);



                for (int i = 0; i < InteractionViewModel.FilteredInteractions.Count; i++)
                {



                    exlistview.ExpandGroup(i);


                }

            }

            if (InteractionViewModel.FilteredInteractions.Count > 0)
            {
                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Clears the selection and rebuilds both lists. The prompt checks run in order and later
        /// ones win: no interactions gives the no-interaction text, a checked select-all gives the
        /// same, and an empty selection unchecks select-all and shows the add-medicine text
        /// instead.
        /// </summary>
        public void BtnDelete_Click(object sender, EventArgs e)
        {
            DrugViewModel.ClearInteractionSlection();

            InteractionViewModel_Droid.UpdateInteractions();



            expandabledataadaptertab = new ExpandableDataAdapterTab(this);

            exdablelistviewDrugAndGeneric.SetAdapter(expandabledataadaptertab);


            if (InteractionViewModel.FilteredInteractions.Count == 0)
            {
                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;
                txtSelectnewDrugOrNoInteraction.Text = Resources.GetString(Resource.String.txtNoInteraction);

            }

            if (chkboxSelectAll.Checked)
            {
                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;

                txtSelectnewDrugOrNoInteraction.Text = Resources.GetString(Resource.String.txtNoInteraction);
            }

            if (DrugViewModel.SelectedDrugs.Count == 0)
            {
                chkboxSelectAll.Checked = false;

                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;

                txtSelectnewDrugOrNoInteraction.Text = Resources.GetString(Resource.String.txtAddMedicine);
            }



            expandataadapter = new ExpandableDataAdapter(this);

            exlistview.SetAdapter(expandataadapter);
        }

        /// <summary>
        /// Adds the picked drug to the checker unless it is already selected, then redraws. The
        /// name comes from the search bar's text.
        /// </summary>
        private void InteractionItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            var drugName = (sender as TextView).Text;

            try
            {

                var brand = DrugViewModel_Droid.GetDrug(drugName);
                // drugData starts as a new object and is replaced only when drugs are selected.
                // FirstOrDefault returns null when the name is not among them, which leads to
                // adding the drug.
                var drugData = new DrugViewModel();

                if (DrugViewModel.SelectedDrugs.Count > 0)
                {
                    drugData = DrugViewModel.SelectedDrugs.FirstOrDefault(x => x.DrugName == drugName);
                }
                exlistview.OnSaveInstanceState();

                // A name that is already selected shows a toast and adds nothing.
                if (drugData == null || drugData.DrugName != drugName)
                {

                    DrugViewModel.SelectNewDrug(brand);


                    InteractionViewModel_Droid.UpdateInteractions();


                    //GA Custom event
                    countInteraction = DrugViewModel.SelectedDrugs.Where(x => x.DrugName == drugName)
                        .Select(x => x.NumOfInteractions).FirstOrDefault();

                   
                    firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

                    firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                    bundles = new Bundle();
                    bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber); //UserPhoneNumber GA Custom Dimension
                    bundles.PutString("Selected_Drug", brand.DrugName);
                    firebaseAnalytics.LogEvent("drug_added_in_drug_interaction_checker", bundles);




                    HideKeyBoard();

                    BrandAndGenericLayout();

                    // When the new drug has interactions, the header is redrawn, which hides the
                    // prompt; otherwise only the prompt is updated.
                    if (countInteraction > 0)
                    {
                        InteractionHeader();
                    }
                    else
                    {
                        StringOnInteractionScreen();
                    }

                }
                else
                {
                    Toast.MakeText(this, "Already Selected", ToastLength.Short).Show();

                }
                searchAdapter = new SearchAdapter(this);
                searchAdapter.OriginalItems = interactionDrugNames;
                // The search bar is cleared whether or not the drug was added.
                atSearchBar.Text = "";

            }

            catch (Exception ex)
            {

                // Errors are logged and shown to the user as a short code.
                ConsoleLogger.Output.Error(ex.Message);
                Toast.MakeText(this, "An error occured. INT_SEARCH", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Picks the checker prompt: no drugs asks for one, one drug asks for another, and two or
        /// more with no interactions says so. When interactions exist, the prompt stays as
        /// InteractionHeader left it.
        /// </summary>
        public void StringOnInteractionScreen()
        {


            if (DrugViewModel.SelectedDrugs.Count == 0)
            {
                txtSelectnewDrugOrNoInteraction.Text = Resources.GetString(Resource.String.txtAddMedicine);

                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;

            }
            else if (DrugViewModel.SelectedDrugs.Count == 1)
            {
                txtSelectnewDrugOrNoInteraction.Text = Resources.GetString(Resource.String.txtAddMoreDrug);

                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;

            }
            else if (InteractionViewModel.FilteredInteractions.Count == 0)
            {
                txtSelectnewDrugOrNoInteraction.Text = Resources.GetString(Resource.String.txtNoInteraction);

                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Draws one row per selected drug into _layoutBrandAndGeneric, each followed by one row
        /// per generic of that drug. The name view's keyed tag holds the drug row index and the
        /// drug index as row||drug, which Tv_Click splits. Example: drug 0 with two generics fills
        /// rows 0 to 2, so drug 1's tag is 3||1.
        /// </summary>
        public void BrandAndGenericLayout()
        {
            // Old rows are cleared only after a first build, when Dylinearlayout is set.
            if (Dylinearlayout != null)
            {
                Dylinearlayout.RemoveAllViews();
                _layoutBrandAndGeneric.RemoveAllViews();

            }
            int j = 0;
            for (int i = 0; i < DrugViewModel.SelectedDrugs.Count; i++)
            {
                Dylinearlayout = new LinearLayout(this);
                LinearLayout.LayoutParams _layoutParamsFordynamicallayout = new LinearLayout.LayoutParams(-1, -2);
                _layoutParamsFordynamicallayout.SetMargins(0, 5, 0, 0);
                Dylinearlayout.Orientation = Orientation.Horizontal;
                Dylinearlayout.LayoutParameters = _layoutParamsFordynamicallayout;

                _imageviewBrand = new ImageView(this);
                // The icon is 25 dp, converted to pixels with the screen density.
                int _imageviewBrandLayoutSize = (int)(25 * Resources.DisplayMetrics.Density);
                LinearLayout.LayoutParams _layoutParamsForBrandImage = new LinearLayout.LayoutParams(_imageviewBrandLayoutSize, _imageviewBrandLayoutSize);
                _layoutParamsForBrandImage.SetMargins(0, 0, 0, 0);
                _imageviewBrand.LayoutParameters = _layoutParamsForBrandImage;
                _imageviewBrand.SetImageResource(Resource.Drawable.sorting);

                // The icon's tag holds the drug index, which _imageviewBrand_Click reads to remove
                // that drug.
                _imageviewBrand.SetTag(_imageviewBrand.Id, i);



                _tvinteractioncounter = new TextView(this);
                LinearLayout.LayoutParams _layoutParamsFordynamicalInteractioncounter = new LinearLayout.LayoutParams(0, -1, 0.2f);
                _tvinteractioncounter.LayoutParameters = _layoutParamsFordynamicalInteractioncounter;
                _tvinteractioncounter.Gravity = GravityFlags.Right;
                _layoutParamsFordynamicalInteractioncounter.SetMargins(0, 3, 15, 0);

                var drug = DrugViewModel.SelectedDrugs[i].ExtractBrandName();



                nameTextView = new TextView(this);
                nameTextView.SetTag(nameTextView.Id, j + "||" + i);
                // The drug index again, for the long-press remove of this row and its generics.
                nameTextView.Tag = i;
                j++;
                SpannableString name = new SpannableString(drug);
                name.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, name.Length(), SpanTypes.ExclusiveExclusive);
                name.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, name.Length(), SpanTypes.ExclusiveExclusive);


                LinearLayout.LayoutParams _layoutParamsFordyamicaltextview = new LinearLayout.LayoutParams(0, -2, 0.7f);
                _layoutParamsFordyamicaltextview.Gravity = GravityFlags.CenterVertical;
                nameTextView.LayoutParameters = _layoutParamsFordyamicaltextview;

                // Sizes under 15 sp get 4 pixels of top padding; a size of zero skips the padding
                // change.
                if (fontsiz != 0)
                {


                    if (fontsiz < 15)
                    {
                        nameTextView.SetPadding(10, 4, 0, 0);
                    }
                    else
                    {
                        nameTextView.SetPadding(10, 0, 0, 0);
                    }
                }
                nameTextView.SetText(name, TextView.BufferType.Normal);

                if (!string.IsNullOrEmpty(DrugViewModel.SelectedDrugs[i].CompanyName))
                {
                    SpannableString companyName = new SpannableString(" " + DrugViewModel.SelectedDrugs[i].CompanyName);
                    companyName.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, companyName.Length(), SpanTypes.ExclusiveExclusive);
                    companyName.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.BoldItalic), 0, companyName.Length(), SpanTypes.ExclusiveExclusive);
                    companyName.SetSpan(new RelativeSizeSpan(0.8f), 0, companyName.Length(), SpanTypes.ExclusiveExclusive);
                    nameTextView.Append(companyName);
                }

                nameTextView.SetTextSize(ComplexUnitType.Sp, fontsiz);

                nameTextView.Click += Tv_Click;
                // The counter uses the first selected drug with the same brand name and is shown
                // as [n].
                var selectedDrug = DrugViewModel.SelectedDrugs.FirstOrDefault(x => x.ExtractBrandName() == drug);

                if (selectedDrug != null)
                {
                    _tvinteractioncounter.SetText("[" + selectedDrug.NumOfInteractions + "]", TextView.BufferType.Normal);
                }

                nameTextView.Clickable = true;

                Dylinearlayout.AddView(_imageviewBrand);

                Dylinearlayout.AddView(nameTextView);

                Dylinearlayout.AddView(_tvinteractioncounter);

                nameTextView.LongClickable = true;

                nameTextView.LongClick += SelectedBrandAndGeneric_LongClick;


                // A drug without generics carries the border on its own row; otherwise the last
                // generic row carries the bottom border.
                if (DrugViewModel.SelectedDrugs[i].Generics.Count == 0)
                {
                    Dylinearlayout.SetBackgroundResource(Resource.Drawable.bordercolor);
                    Dylinearlayout.SetPadding(0, 0, 0, 5);
                }

                _layoutBrandAndGeneric.AddView(Dylinearlayout);
                for (int k = 0; k < DrugViewModel.SelectedDrugs[i].Generics.Count; k++)
                {

                    Dylinearlayoutchildview = new LinearLayout(this);
                    LinearLayout.LayoutParams _layoutParamsFordynamicallayoutchildview = new LinearLayout.LayoutParams(-1, -1);

                    _imageviewBrand.Measure(0, 0);




                    // Generic rows are indented by half the icon's measured width less 10 pixels.
                    int marginimageviewtextview = (_imageviewBrand.MeasuredWidth / 2) - 10;

                    Dylinearlayoutchildview.Orientation = Orientation.Horizontal;
                    Dylinearlayoutchildview.LayoutParameters = _layoutParamsFordynamicallayoutchildview;
                    genericTextView = new TextView(this);

                    SpannableString genericName = new SpannableString(DrugViewModel.SelectedDrugs[i].Generics[k].DrugName);
                    genericName.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, genericName.Length(), SpanTypes.ExclusiveExclusive);
                    genericName.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, genericName.Length(), SpanTypes.ExclusiveExclusive);
                    genericName.SetSpan(new RelativeSizeSpan(0.9f), 0, genericName.Length(), SpanTypes.ExclusiveExclusive);



                    genericTextView.SetPadding(marginimageviewtextview, 0, 0, 0);
                    genericTextView.Id = k;
                    LinearLayout.LayoutParams _layoutParamsFordyamicaltextview1 = new LinearLayout.LayoutParams(0, -2, 0.6f);
                    genericTextView.LayoutParameters = _layoutParamsFordyamicaltextview1;

                    genericTextView.SetText(genericName, TextView.BufferType.Normal);

                    genericTextView.SetTextSize(ComplexUnitType.Sp, fontsiz);
                    genericTextView.SetTextColor(Android.Graphics.Color.Black);

                    genericTextView.LongClickable = true;
                    // A generic's long press carries the drug index, so removing from it removes
                    // the whole drug.
                    genericTextView.Tag = i;

                    genericTextView.LongClick += SelectedBrandAndGeneric_LongClick;




                    Dylinearlayoutchildview.AddView(genericTextView);


                    if (k == DrugViewModel.SelectedDrugs[i].Generics.Count - 1)
                    {
                        Dylinearlayoutchildview.SetBackgroundResource(Resource.Drawable.bordercolor_marginbottom);
                    }


                    _layoutBrandAndGeneric.AddView(Dylinearlayoutchildview);
                    j++;

                }
                // The icon's click handler is attached after its generic rows are added.
                _imageviewBrand.Click += _imageviewBrand_Click;

            }
        }

        private void SelectedBrandAndGeneric_LongClick(object sender, View.LongClickEventArgs e)
        {
            var menu = new PopupMenu(this, sender as TextView);
            menu.Inflate(Resource.Menu.removetextmenu);
            // The pressed row goes to the handler as sender, so only its drug is removed.
            menu.MenuItemClick += (s, ev) => removeMenu_MenuItemClick(sender, ev);
            menu.Show();
        }

        /// <summary>
        /// Removes the drug whose index is in the pressed view's tag, then redraws the checker in
        /// the usual order.
        /// </summary>
        private void removeMenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            var menuItem = e.Item;

            if (menuItem != null && menuItem.ItemId == Resource.Id.action_remove)
            {
                DrugViewModel.RemoveDrug(DrugViewModel.SelectedDrugs[(int)(sender as View).Tag]);
                InteractionViewModel_Droid.UpdateInteractions();
                BrandAndGenericLayout();
                InteractionHeader();
                StringOnInteractionScreen();
                if (InteractionViewModel.FilteredInteractions.Count == 0)
                {
                    txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;


                }
            }
        }

        /// <summary>
        /// Toggles the generic rows that follow a drug row. With tag 3||1 and drug 1 having two
        /// generics, rows 4 and 5 change. Collapsing gives the drug row the border and padding of a
        /// drug without generics; expanding removes them.
        /// </summary>
        private void Tv_Click(object sender, EventArgs e)
        {
            var tagParts = (sender as TextView).GetTag((sender as TextView).Id).ToString().Split(new[] { "||", "\n" }, StringSplitOptions.None);

            var drugRowIndex = Convert.ToInt32(tagParts[0]);
            var drugIndex = Convert.ToInt32(tagParts[1]);

            var genericRowIndex = drugRowIndex + 1;
            for (int i = 0; i < DrugViewModel.SelectedDrugs[drugIndex].Generics.Count; i++)
            {
                View _dynamicparentview = _layoutBrandAndGeneric.GetChildAt(drugRowIndex);
                View _dynamicview = _layoutBrandAndGeneric.GetChildAt(genericRowIndex);
                if (_dynamicview.Visibility == ViewStates.Visible)

                {
                    _dynamicview.Visibility = ViewStates.Gone;
                    _dynamicparentview.SetBackgroundResource(Resource.Drawable.bordercolor);
                    _dynamicparentview.SetPadding(0, 0, 0, 5);
                }
                else
                {

                    _dynamicview.Visibility = ViewStates.Visible;
                    _dynamicparentview.SetBackgroundResource(0);
                    _dynamicparentview.SetPadding(0, 0, 0, 0);
                }
                genericRowIndex = genericRowIndex + 1;

            }
        }

        /// <summary>
        /// Removes one generic using the drug and generic indexes in its tag, written as
        /// drug||generic, then redraws.
        /// </summary>
        private void _imageviewGeneric_Click(object sender, EventArgs e)
        {
            var tagParts = Convert.ToString((sender as ImageView).GetTag((sender as ImageView).Id)).Split(new string[] { "||", "\n" }, StringSplitOptions.None);

            var drugIndex = Convert.ToInt32(tagParts[0]);
            var genericIndex = Convert.ToInt32(tagParts[1]);

            var generics = DrugViewModel.SelectedDrugs[drugIndex].Generics;
            if (generics != null && generics.Count > 0)
            {
                DrugViewModel.RemoveDrug(generics[genericIndex]);
                InteractionViewModel_Droid.UpdateInteractions();
                _layoutBrandAndGeneric.RemoveAllViews();
                BrandAndGenericLayout();
                InteractionHeader();
            }
        }

        /// <summary>
        /// Removes the drug at the icon's tagged index and redraws the checker.
        /// </summary>
        private void _imageviewBrand_Click(object sender, EventArgs e)
        {
            var drugIndex = Convert.ToInt32((sender as ImageView).GetTag((sender as ImageView).Id));

            DrugViewModel.RemoveDrug(DrugViewModel.SelectedDrugs[drugIndex]);
            InteractionViewModel_Droid.UpdateInteractions();
            _layoutBrandAndGeneric.RemoveAllViews();
            BrandAndGenericLayout();
            InteractionHeader();
            StringOnInteractionScreen();


            if (InteractionViewModel.FilteredInteractions.Count == 0)
            {
                txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Visible;


            }
        }

        /// <summary>
        /// Rebuilds the interaction list. Each interaction adds a header row with the first and
        /// second drug columns, followed at the next child index by its detail view;
        /// DylinearlayoutInteraction_Click relies on that header-then-detail order. An ad view goes
        /// at the end.
        /// </summary>
        public void InteractionHeader()
        {
            var interactions = InteractionViewModel.FilteredInteractions;
            // These names carry the last brand of each column into the detail view's analytics
            // event, and they keep their earlier value when an interaction's column is empty.
            string headerFirstDrugName = null;
            string headerSecondDrugName = null;

            if (DylinearlayoutInteraction != null)
            {

                DylinearlayoutInteraction.RemoveAllViews();
            }

            if (_linearLayoutHeaderInteraction != null)
            {
                _linearLayoutHeaderInteraction.RemoveAllViews();
            }
            // The prompt is hidden even when there are no interactions; callers that need it call
            // StringOnInteractionScreen afterwards.
            txtSelectnewDrugOrNoInteraction.Visibility = ViewStates.Gone;



            for (int i = 0; i < interactions.Count; i++)
            {
                DyFrstBrndAndGenlayout = new LinearLayout(this);
                DyScndBrndAndGenlayout = new LinearLayout(this);
                DylinearlayoutInteraction = new LinearLayout(this);

                DylinearlayoutInteraction.Orientation = Orientation.Horizontal;
                DyFrstBrndAndGenlayout.Orientation = Orientation.Vertical;
                DyScndBrndAndGenlayout.Orientation = Orientation.Vertical;

                LinearLayout.LayoutParams _layoutParamsFordynamicallayout = new LinearLayout.LayoutParams(-1, -1, 1.0f);
                DylinearlayoutInteraction.LayoutParameters = _layoutParamsFordynamicallayout;


                LinearLayout.LayoutParams _layoutParamsFordynamicallayoutchildview = new LinearLayout.LayoutParams(-1, -2, 1.0f);



                LinearLayout.LayoutParams _RightlayoutParamsFordynamicallayoutchildview = new LinearLayout.LayoutParams(-1, -2, 1.0f);

                _RightlayoutParamsFordynamicallayoutchildview.Gravity = GravityFlags.Right;
                DyFrstBrndAndGenlayout.LayoutParameters = _layoutParamsFordynamicallayoutchildview;
                DyScndBrndAndGenlayout.SetGravity(GravityFlags.Right);


                var firstHeaderTxt = new TextView(this);

                var secondHeaderTxt = new TextView(this);

                LinearLayout.LayoutParams _layoutParamsFordyamictextview = new LinearLayout.LayoutParams(-1, -2);

                firstHeaderTxt.LayoutParameters = _layoutParamsFordyamictextview;
                firstHeaderTxt.SetText(string.Empty, TextView.BufferType.Normal);


                secondHeaderTxt.SetText(string.Empty, TextView.BufferType.Normal);
                int brandCount = InteractionViewModel.FilteredInteractions[i].FirstBrands.Count;
                for (int k = 0; k < InteractionViewModel.FilteredInteractions[i].FirstBrands.Count; k++)
                {

                    string FirstBrandName = InteractionViewModel.FilteredInteractions[i].FirstBrands[k].ExtractBrandName();

                    SpannableString FirstHeadername = new SpannableString(FirstBrandName);
                    headerFirstDrugName = FirstBrandName;

                    FirstHeadername.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, FirstHeadername.Length(), SpanTypes.ExclusiveExclusive);
                    FirstHeadername.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, FirstHeadername.Length(), SpanTypes.ExclusiveExclusive);
                    FirstHeadername.SetSpan(new RelativeSizeSpan(1), 0, FirstHeadername.Length(), SpanTypes.ExclusiveExclusive);


                    firstHeaderTxt.Append(FirstHeadername);




                    // Each generic is listed under its brand, followed by its company name in
                    // small italics.
                    if (InteractionViewModel.FilteredInteractions[i].FirstBrands[k].Generics != null)
                        foreach (var item in InteractionViewModel.FilteredInteractions[i].FirstBrands[k].Generics)
                        {
                            firstHeaderTxt.Append("\n");

                            var text = item.ExtractBrandName();
                            int lengthBeforeAppendingCompanyName = text.Length;

                            string companyName = item.CompanyName;

                            text += " " + companyName;


                            // The company name is what follows the name and its space. Example: "Abc"
                            // with company "Abc" styles 4 to 7, the company copy.
                            int start = lengthBeforeAppendingCompanyName + 1;
                            int end = text.Length;

                            SpannableString ss = new SpannableString(text);
                            ss.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, lengthBeforeAppendingCompanyName, SpanTypes.ExclusiveExclusive);

                            ss.SetSpan(new RelativeSizeSpan(0.8f), 0, lengthBeforeAppendingCompanyName, SpanTypes.ExclusiveExclusive);

                            ss.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), start, end, SpanTypes.ExclusiveExclusive);
                            ss.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.BoldItalic), start, end, SpanTypes.ExclusiveExclusive);
                            ss.SetSpan(new RelativeSizeSpan(0.8f), start, end, SpanTypes.ExclusiveExclusive);

                            firstHeaderTxt.Append(ss);
                        }
                    // A line break separates brands but does not follow the last one.
                    if (k < brandCount - 1 && brandCount > -1)
                    {

                        firstHeaderTxt.Append("\n");

                    }

                }
                DyFrstBrndAndGenlayout.AddView(firstHeaderTxt);

                // An empty column is hidden.
                firstHeaderTxt.Visibility = InteractionViewModel.FilteredInteractions[i].FirstBrands.Count == 0 ? ViewStates.Gone : ViewStates.Visible;




                DylinearlayoutInteraction.AddView(DyFrstBrndAndGenlayout);
                brandCount = InteractionViewModel.FilteredInteractions[i].SecondBrands.Count;
                for (int j = 0; j < InteractionViewModel.FilteredInteractions[i].SecondBrands.Count; j++)
                {
                    string SecondBrand = InteractionViewModel.FilteredInteractions[i].SecondBrands[j].ExtractBrandName();

                    SpannableString SecondHeaderName = new SpannableString(SecondBrand);
                    headerSecondDrugName = SecondBrand;



                    SecondHeaderName.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, SecondHeaderName.Length(), SpanTypes.ExclusiveExclusive);
                    SecondHeaderName.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, SecondHeaderName.Length(), SpanTypes.ExclusiveExclusive);
                    SecondHeaderName.SetSpan(new RelativeSizeSpan(1), 0, SecondHeaderName.Length(), SpanTypes.ExclusiveExclusive);


                    secondHeaderTxt.Append(SecondHeaderName);

                    if (InteractionViewModel.FilteredInteractions[i].SecondBrands[j].Generics != null)
                        foreach (var item in InteractionViewModel.FilteredInteractions[i].SecondBrands[j].Generics)
                        {
                            secondHeaderTxt.Append("\n");

                            var text = item.ExtractBrandName();

                            int lengthBeforeAppendingCompanyName = text.Length;

                            string companyName = item.CompanyName;


                            text += " " + companyName;


                            int start = lengthBeforeAppendingCompanyName + 1;
                            int end = text.Length;

                            SpannableString ss = new SpannableString(text);

                            ss.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, lengthBeforeAppendingCompanyName, SpanTypes.ExclusiveExclusive);

                            ss.SetSpan(new RelativeSizeSpan(0.8f), 0, lengthBeforeAppendingCompanyName, SpanTypes.ExclusiveExclusive);

                            ss.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), start, end, SpanTypes.ExclusiveExclusive);
                            ss.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.BoldItalic), start, end, SpanTypes.ExclusiveExclusive);
                            ss.SetSpan(new RelativeSizeSpan(0.8f), start, end, SpanTypes.ExclusiveExclusive);


                            secondHeaderTxt.Append(ss);
                        }
                    if (j < brandCount - 1 && brandCount > -1)
                    {
                        secondHeaderTxt.Append("\n");
                    }
                }


                secondHeaderTxt.Visibility = InteractionViewModel.FilteredInteractions[i].SecondBrands.Count == 0 ? ViewStates.Gone : ViewStates.Visible;


                DyScndBrndAndGenlayout.AddView(secondHeaderTxt);

                DylinearlayoutInteraction.AddView(DyScndBrndAndGenlayout);

                firstHeaderTxt.SetTextSize(ComplexUnitType.Sp, fontsiz);
                secondHeaderTxt.SetTextSize(ComplexUnitType.Sp, fontsiz);




                // Each header row's tag holds its interaction index under the row's Id key.
                DylinearlayoutInteraction.SetTag(DylinearlayoutInteraction.Id, i);

                DylinearlayoutInteraction.Click += DylinearlayoutInteraction_Click;

                _linearLayoutHeaderInteraction.AddView(DylinearlayoutInteraction);

                // The detail view is added right after its header.
                AddInteractionDetailView(i, headerFirstDrugName, headerSecondDrugName);

            }

            LayoutInflater inflaterAd = GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            if (inflaterAd != null)
            {
                View navigateButtonView = inflaterAd.Inflate(Resource.Layout.NavigateButton, null);
                ImageView _btntopAdImageInDrugInteractionCheckerLayout = navigateButtonView.FindViewById<ImageView>(Resource.Id.imgBtnVideoStart);
                if (_btntopAdImageInDrugInteractionCheckerLayout != null)
                {
                    _btntopAdImageInDrugInteractionCheckerLayout.SetBottomAd(this);
                }


                _linearLayoutHeaderInteraction.AddView(navigateButtonView);
            }
        }

        /// <summary>
        /// Builds the detail view for one interaction: additional info, severity, effect, mechanism
        /// and management, each only when not blank, then a reference button and hidden reference
        /// text when a reference exists. The texts are parsed as HTML. Every build with a severity
        /// logs an analytics event, so each header redraw logs one event per such interaction.
        /// </summary>
        public void AddInteractionDetailView(int groupPosition, string headerFirstDrugNameP, string headerSecondDrugNameP)
        {


            _layoutChildInteraction = new LinearLayout(this);
            LinearLayout.LayoutParams _layoutParamsFordyamicalChildlayouit = new LinearLayout.LayoutParams(-1, -1, 1.0f);
            _layoutChildInteraction.Orientation = Orientation.Vertical;
            _layoutChildInteraction.LayoutParameters = _layoutParamsFordyamicalChildlayouit;



            var tvseverity = new TextView(this);
            var tvEffect = new TextView(this);
            var tvMechanism = new TextView(this);

            var tvManagement = new TextView(this);
            var tvAdditionalInfo = new TextView(this);
            var _btnReference = new Button(this);
            LinearLayout.LayoutParams _layoutParamsFordynamicalButton = new LinearLayout.LayoutParams(-2, -2);
            _layoutParamsFordynamicalButton.Gravity = GravityFlags.Left;
            _btnReference.SetBackgroundDrawable(null);
            _btnReference.SetTextColor(Android.Graphics.Color.DarkGreen);
            _btnReference.LayoutParameters = _layoutParamsFordynamicalButton;
            _btnReference.SetPadding(0, 0, 5, 0);

            txtReference = new TextView(this);

            string severity = "Severity: ";
            string effect = "Effect: ";
            string management = "Management: ";
            string mechanism = "Mechanism: ";
            string reference = "Reference ";
            SpannableString severityLabel = new SpannableString(severity);
            SpannableString effectLabel = new SpannableString(effect);
            SpannableString managementLabel = new SpannableString(management);
            SpannableString mechanismLabel = new SpannableString(mechanism);
            SpannableString referenceLabel = new SpannableString(reference);


            severityLabel.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, severity.Length, SpanTypes.ExclusiveExclusive);
            severityLabel.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, severity.Length, SpanTypes.ExclusiveExclusive);
            severityLabel.SetSpan(new RelativeSizeSpan(1f), 0, severity.Length, SpanTypes.ExclusiveExclusive);

            effectLabel.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, effect.Length, SpanTypes.ExclusiveExclusive);
            effectLabel.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, effect.Length, SpanTypes.ExclusiveExclusive);
            effectLabel.SetSpan(new RelativeSizeSpan(1f), 0, effect.Length, SpanTypes.ExclusiveExclusive);

            managementLabel.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, management.Length, SpanTypes.ExclusiveExclusive);
            managementLabel.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, management.Length, SpanTypes.ExclusiveExclusive);
            managementLabel.SetSpan(new RelativeSizeSpan(1f), 0, management.Length, SpanTypes.ExclusiveExclusive);


            mechanismLabel.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, mechanism.Length, SpanTypes.ExclusiveExclusive);
            mechanismLabel.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, mechanism.Length, SpanTypes.ExclusiveExclusive);
            mechanismLabel.SetSpan(new RelativeSizeSpan(1f), 0, mechanism.Length, SpanTypes.ExclusiveExclusive);

            referenceLabel.SetSpan(new RelativeSizeSpan(.8f), 0, reference.Length, SpanTypes.ExclusiveExclusive);


            string severityData = "";
            string effectData = "";
            string managementData = "";
            string mechanismData = "";
            string referenceData = "";
            string additionalInfo = "";

            GetChildViewHelper(groupPosition, out severityData, out effectData, out managementData, out mechanismData, out referenceData, out additionalInfo);

            if (!string.IsNullOrWhiteSpace(additionalInfo))
            {
                tvAdditionalInfo.SetText(Android.Text.Html.FromHtml(additionalInfo), TextView.BufferType.Normal);
                tvAdditionalInfo.SetTextSize(ComplexUnitType.Sp, fontsiz);
                _layoutChildInteraction.AddView(tvAdditionalInfo);
            }

            if (!string.IsNullOrWhiteSpace(severityData))
            {
                tvseverity.SetText(severityLabel, TextView.BufferType.Normal);
                tvseverity.Append(Android.Text.Html.FromHtml(severityData));
                tvseverity.SetTextSize(ComplexUnitType.Sp, fontsiz);
                //GA Custom event
                firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                bundles.PutString("Severity", severityData);
                bundles.PutString("First_DrugName", headerFirstDrugNameP);
                bundles.PutString("Second_DrugName", headerSecondDrugNameP);

                firebaseAnalytics.LogEvent("drug_interaction_details_displayed", bundles);


                _layoutChildInteraction.AddView(tvseverity);
            }

            if (!string.IsNullOrWhiteSpace(effectData))
            {
                tvEffect.SetText(effectLabel, TextView.BufferType.Normal);
                tvEffect.Append(Android.Text.Html.FromHtml(effectData));
                tvEffect.SetTextSize(ComplexUnitType.Sp, fontsiz);
                _layoutChildInteraction.AddView(tvEffect);
            }

            if (!string.IsNullOrWhiteSpace(mechanismData))
            {
                tvMechanism.SetText(mechanismLabel, TextView.BufferType.Normal);
                tvMechanism.Append(Android.Text.Html.FromHtml(mechanismData));
                tvMechanism.SetTextSize(ComplexUnitType.Sp, fontsiz);
                _layoutChildInteraction.AddView(tvMechanism);
            }
            if (!string.IsNullOrWhiteSpace(managementData))
            {
                tvManagement.SetText(managementLabel, TextView.BufferType.Normal);
                tvManagement.Append(Android.Text.Html.FromHtml(managementData));
                tvManagement.SetTextSize(ComplexUnitType.Sp, fontsiz);
                _layoutChildInteraction.AddView(tvManagement);
            }


            _btnReference.SetText(referenceLabel, TextView.BufferType.Normal);
            _btnReference.SetTextSize(ComplexUnitType.Sp, fontsiz);
            txtReference.SetTypeface(null, Android.Graphics.TypefaceStyle.Italic);
            txtReference.SetText(Android.Text.Html.FromHtml(referenceData), TextView.BufferType.Normal);

            // The reference text is 80% of the font size, so 14 sp gives 11.2 sp.
            txtReference.SetTextSize(ComplexUnitType.Sp, fontsiz * .8f);
            txtReference.SetPadding(0, 0, 0, 25);
            if (!string.IsNullOrWhiteSpace(referenceData))
            {
                _layoutChildInteraction.AddView(_btnReference);
                _layoutChildInteraction.AddView(txtReference);
            }

          
            _btnReference.SetTag(_btnReference.Id, groupPosition);
            _btnReference.Click += Refernce_Click;
            // The reference text starts hidden; Refernce_Click toggles it.
            txtReference.Visibility = ViewStates.Gone;

            // The detail view starts visible; tapping its header collapses it.
            _linearLayoutHeaderInteraction.AddView(_layoutChildInteraction);


        }


        /// <summary>
        /// The reference text is the child right after the button, so the toggle finds it by
        /// position.
        /// </summary>
        private void Refernce_Click(object sender, EventArgs e)
        {

            Button tvRefernce = sender as Button;

            LinearLayout llDrugAndGenericIntrdetail = tvRefernce.Parent as LinearLayout;
            var tvPosition = llDrugAndGenericIntrdetail.IndexOfChild(tvRefernce);
            var tvreferenceOfInteractionDetailPosition = tvPosition + 1;
            View tvr = llDrugAndGenericIntrdetail.GetChildAt(tvreferenceOfInteractionDetailPosition);
            tvr.Visibility = tvr.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
            
        }
        /// <summary>
        /// Toggles the detail view that follows the tapped header. Collapsed headers get a border;
        /// expanded ones lose it, and the scroll view moves to show the detail.
        /// </summary>
        private void DylinearlayoutInteraction_Click(object sender, EventArgs e)
        {
            LinearLayout Currentview = sender as LinearLayout;

            int TagLayoutGroupPosition = Convert.ToInt32(Currentview.GetTag(DylinearlayoutInteraction.Id));




            int headerIndex = _linearLayoutHeaderInteraction.IndexOfChild(Currentview);

            View currentHeader = _linearLayoutHeaderInteraction.GetChildAt(headerIndex);

            var detailIndex = _linearLayoutHeaderInteraction.IndexOfChild(Currentview) + 1;

            View detailView = _linearLayoutHeaderInteraction.GetChildAt(detailIndex);
            detailView.Visibility = detailView.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;



            if (detailView.Visibility == ViewStates.Gone)
            {
                IsInteractionshown = false;
                Currentview.SetBackgroundResource(Resource.Drawable.bordercolor);
            }
            else
            {
                IsInteractionshown = true;
                Currentview.SetBackgroundDrawable(null);
            }

            if (IsInteractionshown == true)
            {
                currentHeader.Measure(0, 0);
                ScrollingPositionOfScrollView(Currentview, detailView);
            }
        }

        /// <summary>
        /// Scrolls the checker page so an expanded detail fits below its header without moving the
        /// header above the search bar. Example: on a 1920-pixel screen, a header at 1500 with
        /// height 100 leaves 320 pixels. With the search bar ending at 300, there are 1200 pixels
        /// above the header. A 500-pixel detail needs 180 and scrolls 180; a 2000-pixel detail
        /// needs 1680, so it scrolls only 1200.
        /// </summary>
        private void ScrollingPositionOfScrollView(View parentview, View childview)
        {


            DisplayMetrics displaymetrics = this.Resources.DisplayMetrics;


            int[] location = new int[2];
            parentview.GetLocationOnScreen(location);
            int locationofparentview = location[1];
            int startingcoordinate = locationofparentview + parentview.Height;
            int remainSpaceBelowHeader = displaymetrics.HeightPixels - startingcoordinate;
            int detailHeight = childview.Height;

            int[] searchBarLocation = new int[2];
            atSearchBar.GetLocationOnScreen(searchBarLocation);
            var spaceAvailableAboveHeader = locationofparentview - (searchBarLocation[1] + atSearchBar.Height);

            int requiredScroll = detailHeight - remainSpaceBelowHeader;
            if (requiredScroll > 0)
            {
                if (requiredScroll <= spaceAvailableAboveHeader)
                {
                    childview.Invalidate();
                    // Posted so that the scroll runs after the current layout pass.
                    scrollviewOnTab.Post(new Action(() =>
                        scrollviewOnTab.SmoothScrollBy(0, requiredScroll)
                        ));
                }
                else
                {
                    childview.Invalidate();
                    scrollviewOnTab.Post(new Action(() =>
                        scrollviewOnTab.SmoothScrollBy(0, spaceAvailableAboveHeader)
                        ));
                }
            }
        }

        /// <summary>
        /// Copies the text fields of one filtered interaction into the out parameters.
        /// </summary>
        private void GetChildViewHelper(int groupPosition, out string severity, out string effect, out string management, out string mechanism, out string references, out string additionalInfo)
        {
            severity = InteractionViewModel.FilteredInteractions[groupPosition].Severity;
            effect = InteractionViewModel.FilteredInteractions[groupPosition].Effects;
            management = InteractionViewModel.FilteredInteractions[groupPosition].Management;
            mechanism = InteractionViewModel.FilteredInteractions[groupPosition].Mechanism;
            references = InteractionViewModel.FilteredInteractions[groupPosition].BookReference;
            additionalInfo = InteractionViewModel.FilteredInteractions[groupPosition].AdditionalInfo;
        }

        public void HideSoftKeyboard(ExpandableListView ex)
        {
            (GetSystemService(Context.InputMethodService) as InputMethodManager)
            .HideSoftInputFromWindow(ex.WindowToken, HideSoftInputFlags.None);
        }
        /// <summary>
        /// Requests the keyboard implicitly, with the interaction list as the target view.
        /// </summary>
        public void showKeyBoard()
        {

            (GetSystemService(Context.InputMethodService) as InputMethodManager).ShowSoftInput(exlistview, ShowFlags.Implicit);
        }


        /// <summary>
        /// Converts dp to pixels, rounding half up. Example: 7 dp at density 1.5 gives 10.5 + 0.5 =
        /// 11.
        /// </summary>
        public int getpixel(float dp)
        {

            float density = this.Resources.DisplayMetrics.Density;


            return (int)((dp) * density + 0.5f);
        }




        /// <summary>
        /// Projects all searchable names into searchableNames on a thread pool thread and returns
        /// them. An empty source is logged and gives an empty array; a null source makes the
        /// projection throw, and the exception surfaces at the await.
        /// </summary>
        public static async Task<string[]> listOfDrugs()
        {

            if (CategoryViewModel_Droid.AllSearchables == null || CategoryViewModel_Droid.AllSearchables.Count == 0)
            {
                ConsoleLogger.Output.Error("All Searchables is null or empty.");
            }
            searchableNames = await Task.Run(() => CategoryViewModel_Droid.AllSearchables.Select(x => x.Name).ToArray());

            if (searchableNames == null || searchableNames.Length == 0)
            {
                ConsoleLogger.Output.Error("Array list is null or empty.");
            }

            return searchableNames;


        }
        /// <summary>
        /// Ranks search types: brand is 0, content title and its synonym are 1, anything else is 2.
        /// </summary>
        private static byte GetTypeIdForSearch(CategoryType type)
        {
            switch (type)
            {
                case CategoryType.Brand:
                    return 0;
                case CategoryType.ContentTitle:
                case CategoryType.ContentTitleSynonym:
                    return 1;
                default:
                    return 2;

            }
        }

        /// <summary>
        /// Fills interactionDrugNames from the interaction search source and leaves it unchanged
        /// when the source is null; errors become a popup.
        /// </summary>
        public void listGetAllDrug()
        {
            try
            {

                if (DrugViewModel.InteractionSearchSource != null)
                {
                    interactionDrugNames = DrugViewModel.InteractionSearchSource.Select(x => x.DrugName).ToArray();
                }
            }
            catch (Exception ex)
            {

                PopUp("Error Message", ex.Message + "/n Interaction ArrayList", "OK");
            }
        }



        /// <summary>
        /// Handles the results of the phone change and phone verification screens. An OK from the
        /// phone change resets the app. An OK from verification carries a JSON action that starts
        /// the download when it succeeded, and a result that cannot be read becomes a help line
        /// popup.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == (int)ActivityResult.ResetApplication)
            {
                if (resultCode == Result.Ok)
                {
                    ResetApplicationWithProgress(true, "Resetting Application", "After reset log in with new phone number");
                }
            }
            else if (requestCode == (int)ActivityResult.VerifyPhone)
            {
                if (resultCode == Result.Ok)
                {
                    ActionToPerform verifyAction;
                    var resultString = data.GetStringExtra("VerifyActionResult");
                    try
                    {
                        verifyAction = JsonConvert.DeserializeObject<ActionToPerform>(resultString);
                        // false marks verification as done, so SelectRequiredAction goes on to
                        // download.
                        SelectRequiredAction(verifyAction, false, true);
                    }
                    catch (Exception ex)
                    {
                        var error = ex.Message;
                        var httpValidator = new DrugInteractionApp.HttpValidator();
                        var helpLine = httpValidator.GetError(error);
                        PopUp("Error", helpLine);
                    }

                }
            }
        }

        /// <summary>
        /// Draws one row per bookmark into _layoutBookmark, with a remove icon and the name. A
        /// stored name of the form name||company shows the name in bold with the company after it
        /// in small italics. Row tags hold the BookmarkList index, and the empty-state text shows
        /// only when the list is empty.
        /// </summary>
        public void BookmarkLayout()
        {
            if (Bylinearlayout != null)
            {
                Bylinearlayout.RemoveAllViews();

                _layoutBookmark.RemoveAllViews();
            }
            Android.Util.Log.Info("Here", "Hello");
            int j = 0;
            Android.Util.Log.Info("Here", "Helloa");


            for (int i = 0; i < BookmarkList.Count; i++)
            {
                Android.Util.Log.Info("Here", "Hello1");

                string[] nameSplitted = BookmarkList[i].Name.Split(new[] { "||" }, StringSplitOptions.None);
                var cvmName = nameSplitted[0].Replace("||", " ");
                Bylinearlayout = new LinearLayout(this);
                LinearLayout.LayoutParams _layoutParamsFordynamicallayoutbook = new LinearLayout.LayoutParams(-1, -2);
                _layoutParamsFordynamicallayoutbook.SetMargins(0, 10, 0, 10);
                Bylinearlayout.Orientation = Orientation.Horizontal;
                Bylinearlayout.LayoutParameters = _layoutParamsFordynamicallayoutbook;

                _removeimageview = new ImageView(this);
                int _removeimageviewLayoutSize = (int)(25 * Resources.DisplayMetrics.Density);
                LinearLayout.LayoutParams _layoutParamsFordynamicalremoveimageview1 = new LinearLayout.LayoutParams(_removeimageviewLayoutSize, _removeimageviewLayoutSize);
                _layoutParamsFordynamicalremoveimageview1.SetMargins(0, 0, 12, 0);
                _removeimageview.LayoutParameters = _layoutParamsFordynamicalremoveimageview1;
                _removeimageview.SetImageResource(Resource.Drawable.sorting);

                _removeimageview.SetTag(_removeimageview.Id, i);
                Android.Util.Log.Info("Here", "Hello2");




                nameTextView = new TextView(this);
                nameTextView.SetTag(nameTextView.Id, i);
                j++;
                SpannableString name = new SpannableString(cvmName);
                name.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#ff0066")), 0, name.Length(), SpanTypes.ExclusiveExclusive);
                name.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, name.Length(), SpanTypes.ExclusiveExclusive);
                Android.Util.Log.Info("Here", "Hello3");


                LinearLayout.LayoutParams _layoutParamsFordyamicaltextview = new LinearLayout.LayoutParams(0, -2, 0.7f);
                _layoutParamsFordyamicaltextview.Gravity = GravityFlags.CenterVertical;
                nameTextView.LayoutParameters = _layoutParamsFordyamicaltextview;

                if (fontsiz != 0)
                {
                    if (fontsiz < 15)
                    {
                        nameTextView.SetPadding(10, 4, 0, 0);
                    }
                    else
                    {
                        nameTextView.SetPadding(10, 0, 0, 0);
                    }
                }
                Android.Util.Log.Info("Here", "Hello4");
                nameTextView.SetText(name, TextView.BufferType.Normal);

                if (nameSplitted.Length > 1)
                {
                    SpannableString companyName = new SpannableString(" " + nameSplitted[1]);
                    companyName.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, companyName.Length(), SpanTypes.ExclusiveExclusive);
                    companyName.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.BoldItalic), 0, companyName.Length(), SpanTypes.ExclusiveExclusive);
                    companyName.SetSpan(new RelativeSizeSpan(0.8f), 0, companyName.Length(), SpanTypes.ExclusiveExclusive);
                    nameTextView.Append(companyName);
                }

                // Bookmark names are 2 sp larger than the checker rows.
                nameTextView.SetTextSize(ComplexUnitType.Sp, fontsiz + 2);

                nameTextView.Click += BookmarkListItemClick;


                nameTextView.Clickable = true;

                Bylinearlayout.AddView(_removeimageview);

                Bylinearlayout.AddView(nameTextView);

                nameTextView.LongClickable = true;
                Android.Util.Log.Info("Here", "Hello5");

                if (Bylinearlayout == null)
                {
                    Android.Util.Log.Info("Here", "Hello7");
                }

                _layoutBookmark.AddView(Bylinearlayout);

                _removeimageview.Click += _bookmarkremove_Click;
                Android.Util.Log.Info("Here", "Hello6");

            }
            Android.Util.Log.Info("Here", "Hello50");

            if (BookmarkList.Count > 0)
            {
                Android.Util.Log.Info("Here", "Hello50");
                txtNoBookmark.Visibility = ViewStates.Gone;
            }
            else
            {
                Android.Util.Log.Info("Here", "Hello50");
                txtNoBookmark.Visibility = ViewStates.Visible;

            }
            Android.Util.Log.Info("Here", "Hello50");
        }

        /// <summary>
        /// Removes the tapped bookmark by its tagged index and redraws the page, which renumbers
        /// every row's tag. The name is kept before removal for the analytics event.
        /// </summary>
        private void _bookmarkremove_Click(object sender, EventArgs e)
        {
            var bookmarkIndex = Convert.ToInt32((sender as ImageView).GetTag((sender as ImageView).Id));

            var removedName = BookmarkList[bookmarkIndex].Name;
            Toast.MakeText(this, BookmarkList[bookmarkIndex].Name + "removed from bookmarks", ToastLength.Long).Show();
            bookmarkModel.BrandId = BookmarkList[bookmarkIndex].Id;
            // Storage keeps brand ids only: the id stays while another bookmarked brand has it.
            if (!BookmarkList.Any(x => x != BookmarkList[bookmarkIndex] && x.Id == bookmarkModel.BrandId))
                bookmarkModel.RemoveBookmark();
            BookmarkList.RemoveAt(bookmarkIndex);

            _layoutBookmark.RemoveAllViews();
            BookmarkLayout();

            //GA Custom event
            firebaseAnalytics = FirebaseAnalytics.GetInstance(ActivityContext);

            firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            bundles = new Bundle();
            bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber); //UserPhoneNumber GA Custom Dimension
            bundles.PutString("Screen", "Bookmarks");
            bundles.PutString("Drug_Name", removedName);
            firebaseAnalytics.LogEvent("drug_unbookmarked", bundles);


        }

        /// <summary>
        /// Opens the tapped bookmark on the search page the same way a search pick does, pushing it
        /// onto history. The index is read before the navigation check, and failures are ignored.
        /// </summary>
        public void BookmarkListItemClick(object sender, EventArgs e)
        {
            Android.Util.Log.Info("where", "Hee");
            var bookmarkIndex = Convert.ToInt32((sender as TextView).GetTag((sender as TextView).Id));
            if (IsDisableNavigation())
                return;

            try
            {
                //GA Custom event
                firebaseAnalytics = FirebaseAnalytics.GetInstance(ActivityContext);

                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber); //UserPhoneNumber GA Custom Dimension
                bundles.PutString("Screen", "Bookmarks");
                bundles.PutString("Drug_Name", BookmarkList[bookmarkIndex].Name);
                firebaseAnalytics.LogEvent("bookmarked_drug_viewed", bundles);

                _startLayout.Visibility = ViewStates.Gone;
                _actvSearchBar.DismissDropDown();
                AddNewSelectionToHistory(BookmarkList[bookmarkIndex]);

                fragmentOfPrescribingInformaiton(BookmarkList[bookmarkIndex]);
                HideKeyBoard();
                isCheckStartLayout = false;

                if (_scrollView != null)
                {
                    _scrollView.ScrollTo(0, 0);
                }
                viewpage = new ViewPageListenerForActionBar(ActionBar);
                viewpage.OnPageSelected(1);
                pager.SetOnPageChangeListener(viewpage);



            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts an Updating download, with a success toast, only when the action succeeded and no
        /// verification is pending.
        /// </summary>
        private async void SelectRequiredAction(ActionToPerform loginVerifyActionResult, bool isVerificationChecked = false, bool isShowProgressDialog = true)
        {

            if (loginVerifyActionResult.IsSuccessful)
            {
                if (isVerificationChecked == false)
                {
                    Toast.MakeText(this, Resource.String.success_download, ToastLength.Long).Show();
                    await DownloadDataAsync("Updating", isShowProgressDialog);
                }
            }
        }

        /// <summary>
        /// Background update check started from OnCreate. It first waits 15 seconds on a thread
        /// pool thread, returns if a download is already running, and asks whether to download when
        /// an update is available. Yes goes to SelectRequiredAction. Cancel marks the drawer
        /// button, restores the check date read before the check and shows the update-available
        /// label in the drawer. A required reset goes through ResetApplicationWithProgress.
        /// </summary>
        private async Task UpdateDataSilently(bool isUserForced)
        {

            // SpinUntil with a condition that is never true returns only at the timeout, which
            // makes this a 15-second delay.
            await Task.Run(() =>
                   SpinWait.SpinUntil(() => false, TimeSpan.FromSeconds(15))
               );

            if (IsDownloadInProgress())
            {
                return;
            }


            var lastUpdateChecked = AppProfileViewModel.LastUpdateCheckDate;

            var isMultiThreadedPossible = true;

            var updateAvailableResult = await DataUpdateManager
                .IsUpdateAvailable(BaseActivity.IsSIMChanged, isMultiThreadedPossible);

            if (updateAvailableResult.ActionDetail != RequiredAction.ResetApplication)
            {
                if (updateAvailableResult.IsSuccessful)
                {
                    var verifyAction = new ActionToPerform();
                    verifyAction.SetAction(true, "", RequiredAction.DownloadData, false);
                    var isVerificationRequired = false;
                    if (updateAvailableResult.IsVerificationRequired)
                    {
                        isVerificationRequired = true;
                        VerifyPhoneNumberVC(null, null, null);
                    }
                    var updateConfirmAlert = new AlertDialog.Builder(this);
                    AlertDialog downloadConfirmAlert = updateConfirmAlert.Create();
                    downloadConfirmAlert.SetTitle("Data Update is available");
                    downloadConfirmAlert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                    downloadConfirmAlert.SetMessage("Do you want to download updated data in background?");
                    // The prompt cannot be dismissed with back or an outside touch, so one of its
                    // buttons must be used.
                    downloadConfirmAlert.SetCancelable(false);
                    downloadConfirmAlert.SetCanceledOnTouchOutside(false);

                    downloadConfirmAlert.SetButton2("Yes", (s, ev) =>
                    {
                        SelectRequiredAction(verifyAction, isVerificationRequired, false);
                    });
                    downloadConfirmAlert.SetButton("Cancel", (s, ev) =>
                    {
                        ShowNotificationBlob();
                        downloadConfirmAlert.Dismiss();
                        ConsoleLogger.Output.Info("Reverting Update Check time: " + lastUpdateChecked.ToString());
                        AppProfileViewModel.LastUpdateCheckDate = lastUpdateChecked;
                        _drawerAdapter = new DrawerAdapter(this, DrawerList(true));
                        _drawerList.Adapter = _drawerAdapter;
                        _drawerAdapter.NotifyDataSetChanged();
                    });
                    downloadConfirmAlert.Show();
                }
                else if (isUserForced)
                {
                    if (string.IsNullOrWhiteSpace(updateAvailableResult.Error))
                    {
                        CloseDrawer();
                        _drawerAdapter = new DrawerAdapter(this, DrawerList(false));
                        _drawerList.Adapter = _drawerAdapter;
                        _drawerAdapter.NotifyDataSetChanged();
                        PopUp("Update", "Data is already updated.");
                    }
                    else
                    {
                        PopUp("Error", updateAvailableResult.Error);
                    }
                }
            }
            else
            {
                ResetApplicationWithProgress(isMultiThreadedPossible, "Resetting Application", updateAvailableResult.Error);
            }
        }

        /// <summary>
        /// Swaps the search page's drawer button image for the notification icon when that button
        /// is in the layout.
        /// </summary>
        private void ShowNotificationBlob()
        {
            FindViewById<ImageView>(Resource.Id.btnDrawer)?.SetImageResource(Resource.Drawable.bell_N);
        }
    }
}
