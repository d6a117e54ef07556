/*
 * Shows the prescribing information for one category item: a brand, a therapeutic category, a
 * company, a content title or a synonym of one. OnCreateView binds the layout's views, logs a view
 * event, sets the bookmark icon and then calls GetDetails, which picks a layout by item type.
 * Brands and non-brandwise content titles fill the detail panel through prescribingAndDetailInfo,
 * which adds a pair of header and detail text views per section to _linearLayoutTextView.
 * Categories, companies and brandwise titles fill a searchable brand list instead through
 * selectionOfContentTiteOrThrepaticCategory. The static detailInfo, prescribingInfo and
 * isCheckBrandwiseOrNot are shared with the click handlers, and the bookmark and interaction
 * buttons change state held by MainActivity and DrugViewModel.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Telephony;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.ViewModel;
using Firebase.Analytics;
using Java.Interop;
using Java.Lang;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using DrugInteractionApp.Droid;
using DrugInteractionApp.Droid.ExtensionMethod;
using DrugInteractionApp.Droid.ViewModel;
using String = System.String;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Every handler works on the item passed to the constructor, and that item is kept in
    /// CurrentItem.
    /// </summary>
    public class PrescribingInfomation : Android.App.Fragment
    {
        public TextView _txtBrandName;
        public TextView _txtThrepateicCategory;
        public TextView _txtDrugCategory;
        public TextView _txtDosageDetails;
        public TextView _txtContents;
        FirebaseAnalytics firebaseAnalytics;
        Bundle bundles;
        public  LinearLayout _linearLayoutTextView;
        LinearLayout _linearLayoutDetail;
        public LinearLayout _fragmentDetails;
        public LinearLayout _companyBrands;
        ListView _listBrandsOfCompany;
        TextView countTxt;
        ExpandableDataAdapter EDAdapterBrand;
        public static ExpandableListView exlvBrand;
        ValsavoSearchAdapter _valsavoSearchAdapter;
        public static string[] _arrayList;
        public static List<Medicine> _listOfMedicine;
        Button _btnPriceInfoAndBrandInfo;
        TextView _txtPriceInfo;
        Button _btnDrugInteraction;
        ExpandableDataAdapterTab edaAddNewDrugAndGeneric;
        ExpandableDataAdapter edaInteraction;
        Button _btnBookmark;
        public TextView _txtComanyNameForBrand;
        EditText _txtSearchBrandOfCompany;
        public CompanyBrandsAdapter companyBrandsAdapter;
        /// <summary>
        /// Holds the alternatives fragment most recently added by listOfAlternatives.
        /// </summary>
        public SearchBarAndAlternatives fragmet;

        /// <summary>
        /// The brands now bound to the list adapter. Item click positions index into this list, not
        /// into listOfBrands.
        /// </summary>
        List<DrugViewModel> filterdListOfBrands;
        private DrugInteractionApp.ViewModel.CategoryViewModel CurrentItem;
        private TextView headerTextView;
        private TextView detailTextView;
        /// <summary>
        /// The full brand list from CategoryViewModel.GetBrand. Search text is matched against it,
        /// and its count is the total shown in countTxt.
        /// </summary>
        private List<DrugViewModel> listOfBrands;
        /// <summary>
        /// Static, so it is shared by every instance of this fragment. It holds the view model last
        /// shown in the detail panel and is read by prescribingAndDetailInfo, the price/info button
        /// and the expand-all click.
        /// </summary>
        public static DetailViewModel detailInfo;
        public static BrandInfoViewModel prescribingInfo;
        List<Int32> AllBookmarks;
        public static DrugInteractionApp.DAL.Bookmark bookmark;
        /// <summary>
        /// GetDetails sets this to false for brandwise content titles and to true otherwise.
        /// selectionOfContentTiteOrThrepaticCategory reads it to pick the title style.
        /// </summary>
        public static bool isCheckBrandwiseOrNot;


        /// <summary>
        /// OnCreateView reads CurrentItem.Name and CurrentItem.Type without a null check, so the
        /// item must not be null.
        /// </summary>
        public PrescribingInfomation (DrugInteractionApp.ViewModel.CategoryViewModel item)
        {
            CurrentItem = item;
        }


        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

           
        }


        /// <summary>
        /// Every view must be found before GetDetails runs at the end, because GetDetails and the
        /// methods it calls write to these fields.
        /// </summary>
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate (Resource.Layout.PrescribingInformation, container, false);
           
            _txtBrandName = view.FindViewById (Resource.Id.txtBrandName) as TextView;

            _txtDrugCategory = view.FindViewById (Resource.Id.txtDrugCategory) as TextView;
            _txtDosageDetails = view.FindViewById (Resource.Id.txtDosageDetails) as TextView;
            _txtPriceInfo = view.FindViewById (Resource.Id.txtPriceInfo) as TextView;
            _txtContents = view.FindViewById (Resource.Id.txtContents) as TextView;
            _listBrandsOfCompany = (view.FindViewById(Resource.Id.listBrandsOfCompany)) as ListView;
            countTxt = (view.FindViewById(Resource.Id.countTxt)) as TextView;
            _txtComanyNameForBrand = view.FindViewById (Resource.Id.txtCompanyNameForBrand) as TextView;
            _txtSearchBrandOfCompany = view.FindViewById(Resource.Id.txtSearchBrandOfCompany) as EditText;
            _txtSearchBrandOfCompany.TextChanged += _txtSearchBrandOfCompany_TextChanged;
            _linearLayoutTextView = view.FindViewById (Resource.Id.linearLayoutTextView) as LinearLayout;
            _btnPriceInfoAndBrandInfo = view.FindViewById(Resource.Id.btnPriceInfoAndBrandInfo) as Button;
            _btnPriceInfoAndBrandInfo.Click += _btnPriceInfoAndBrandInfo_Click;
			_txtThrepateicCategory = view.FindViewById(Resource.Id.txtThrepateicCategory) as TextView;
            _btnDrugInteraction = view.FindViewById(Resource.Id.btnDrugInteraction) as Button;
            _btnBookmark = view.FindViewById(Resource.Id.btnBookmark) as Button;
            _fragmentDetails = view.FindViewById (Resource.Id.fragmentDetails) as LinearLayout;
            _companyBrands = (view.FindViewById(Resource.Id.companyBrands)) as LinearLayout;
            _btnDrugInteraction = view.FindViewById(Resource.Id.btnDrugInteraction) as Button;
            _linearLayoutDetail = (view.FindViewById(Resource.Id.linearLayoutDetail)) as LinearLayout;

            // Logs prescribing_information_viewed with the phone number, the item name and its
            // type each time the view is created.
            firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
            firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            bundles = new Bundle();
            bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
            bundles.PutString("Drug_Name", CurrentItem.Name);
            bundles.PutString("Type", CurrentItem.Type.ToString());
            firebaseAnalytics.LogEvent("prescribing_information_viewed", bundles);

            // The bookmark icon is set only when MainActivity already has bookmarks. With an empty
            // list, the layout's own background stays.
            MainActivity mainActivity = this.Activity as MainActivity;
            if (mainActivity.BookmarkList.Count() > 0)
            {
                if (mainActivity.BookmarkList.Contains(CurrentItem))
                {
                    _btnBookmark.SetBackgroundResource(Resource.Drawable.bookmarked);
                }
                else
                {
                    _btnBookmark.SetBackgroundResource(Resource.Drawable.bookmark);
                }
            }

            _listBrandsOfCompany.SetBottomAd(inflater);

            _linearLayoutDetail.Click += _linearLayoutDetail_Click;
            _btnDrugInteraction.Click += _btnDrugInteraction_Click;
            _btnBookmark.Click += _btnBookmark_Click;
            // The price text starts hidden. The price button later swaps it with the dosage
            // details.
            _txtPriceInfo.Visibility = ViewStates.Gone;
            // Called last so that all view fields and handlers are in place before content is
            // loaded.
            GetDetails(CurrentItem);

            return view;
        }

        /// <summary>
        /// Toggles the bookmark by whether MainActivity.BookmarkList holds CurrentItem. Storage keeps
        /// brand ids only, so its id is added when no bookmark has it yet and removed when no other
        /// bookmark has it.
        /// </summary>
        private void _btnBookmark_Click(object sender, EventArgs e)
        {
            // Only the brand id goes into storage. GetAll returns the stored ids, which the insert
            // test below checks so the same id is not stored twice.
            bookmark = new DrugInteractionApp.DAL.Bookmark();
            bookmark.BrandId = CurrentItem.Id;

            AllBookmarks = bookmark.GetAll();
            MainActivity mainActivity = this.Activity as MainActivity;

            // The in-memory list tells apart brands of two companies that share a brand id, which
            // is the key that both Insert and RemoveBookmark work on.
            if (!mainActivity.BookmarkList.Contains(CurrentItem))
            {
                if (!AllBookmarks.Contains(CurrentItem.Id))
                    bookmark.Insert();
                _btnBookmark.SetBackgroundResource(Resource.Drawable.bookmarked);
                String _msg = CurrentItem.Name + " bookmarked";
                Toast.MakeText(MainActivity.ActivityContext, _msg, ToastLength.Long).Show();

                firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                bundles.PutString("Screen", "Prescribing Information");
                bundles.PutString("Drug_Name", CurrentItem.Name);
                firebaseAnalytics.LogEvent("drug_bookmarked", bundles);
            }
            else
            {
                // Example: two brands from two companies share id 7 and both are bookmarked.
                // Removing one leaves the stored id 7, because the other list entry still matches
                // it.
                if (!mainActivity.BookmarkList.Any(x => x != CurrentItem && x.Id == CurrentItem.Id))
                    bookmark.RemoveBookmark();
                _btnBookmark.SetBackgroundResource(Resource.Drawable.bookmark);
                String _msg = CurrentItem.Name + " removed from bookmark";
                Toast.MakeText(MainActivity.ActivityContext, _msg, ToastLength.Long).Show();

                firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                bundles.PutString("Screen", "Prescribing Information");
                bundles.PutString("Drug_Name", CurrentItem.Name);
                firebaseAnalytics.LogEvent("drug_unbookmarked", bundles);
            }     
            // The in-memory list flips on the same test as the branch above.
            if(!mainActivity.BookmarkList.Contains(CurrentItem))
            {
                mainActivity.BookmarkList.Add(CurrentItem);
            }
            else
            {
                mainActivity.BookmarkList.Remove(CurrentItem);
            }
            // Rebuilds the activity's bookmark view from the list that was just changed.
            mainActivity.BookmarkLayout();
        }

        void _btnDrugInteraction_Click(object sender, EventArgs e)
        {
            try
            {
               
                //analytics
                firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                bundles.PutString("Screen", "Prescribing Information");
                bundles.PutString("Drug_Name", CurrentItem.Name);
                firebaseAnalytics.LogEvent("drug_interaction_btn_clicked", bundles);
                MainActivity currentStateOfActivity = this.Activity as MainActivity;



                // if this interaction drug is being accessed while
                // the user is searching for other interactions
                // do not disturb the user. The presumption is since the user is being engaged with one interaction,
                // he does not need another interaction detail
                // simply block all drug interaction add functionality here
                // by simply returning;

                if (currentStateOfActivity != null && currentStateOfActivity.IsDisableNavigation())
                    return;

                // Finds the drug in the interaction checker's source by name, ignoring case, and
                // takes the first match. Items with no match there cannot be added to the checker.
                DrugViewModel currentObject = DrugViewModel.InteractionSearchSource.Where(x => x.DrugName.Equals(CurrentItem.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                // The two tests on currentObject are mutually exclusive, so exactly one branch
                // runs.
                if (currentObject == null)
                {
                    NotifyUserCannotAddToChecker();
                    ChangeTab(currentStateOfActivity,1);
                }

                if (currentObject != null)
                {

                    // A drug that is already selected is not added again; the user is only moved
                    // to the interaction page.
                    if (!DrugViewModel.SelectedDrugs.Any(x => x.DrugId == currentObject.DrugId))
                    {
                        // The drug is added to the selected drugs, the interactions are
                        // recomputed, and then the activity's layouts are rebuilt. The interaction
                        // header is refreshed only when the drug has at least one interaction.
                        DrugViewModel.SelectNewDrug(currentObject);
                        InteractionViewModel_Droid.UpdateInteractions();
                        currentStateOfActivity.BrandAndGenericLayout();
                        currentStateOfActivity.StringOnInteractionScreen();
                        ChangeTab(currentStateOfActivity,1);
                        if(currentObject.NumOfInteractions > 0)
                        {
                            currentStateOfActivity.InteractionHeader();
                            ChangeTab(currentStateOfActivity,1);
                        }
                    }
                    else
                    {
                        ChangeTab(currentStateOfActivity, 1);
                    }

                }
            }
            catch (System.Exception ex)
            {
                // Any exception thrown in this handler, including from the activity calls, ends up
                // here as a dialog that shows its message. The OK button only closes the dialog.
                AlertDialog alert = new AlertDialog.Builder(this.Activity).Create();
                alert.SetTitle("Error Message");
                alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                alert.SetMessage(ex.Message + "\n Error On Interaction Click");
                alert.SetButton("ok", (s, ev) =>
                {
                    return;

                });
                alert.Show();
            }
        }

        /// <summary>
        /// Shows the notice only while the saved stop flag is false, so once the user ticks the box
        /// and presses OK, it no longer appears.
        /// </summary>
        void NotifyUserCannotAddToChecker()
        {
            if(!GetStopMessageFlag())
            {
                //create alert dialog
                View messageView = View.Inflate(Android.App.Application.Context, Resource.Layout.cannotadd2checker_message, null);
                var cbxStopMessage = messageView.FindViewById<CheckBox>(Resource.Id.cbxStopMessage);
                cbxStopMessage.SetOnCheckedChangeListener(new StopShowingCheckBoxListener());

                cbxStopMessage.SetTextColor(Color.Black);

                TextView _txtMessage = messageView.FindViewById<TextView>(Resource.Id.txtMessage);


                string _txtMessageString = "Interaction for this drug cannot be checked in the Drug Interaction Checker. Advised to refer to INTERACTIONS in the prescribing information.";
                _txtMessage.SetTextColor(Color.Black);
                _txtMessage.SetText(_txtMessageString, TextView.BufferType.Normal);
                // TextView.TextSize returns pixels, so setting the size in Px makes the message
                // match the checkbox text.
                _txtMessage.SetTextSize(ComplexUnitType.Px, cbxStopMessage.TextSize);

                var alertDialog = new AlertDialog.Builder(this.Activity).Create();

                alertDialog.SetTitle("Info");
                alertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);

                alertDialog.SetView(messageView);



                // Touching outside does not close the dialog. A back-button cancel goes to
                // DialogCancelListener instead of the OK handler.
                alertDialog.SetCanceledOnTouchOutside(false);
                alertDialog.SetOnCancelListener(new DialogCancelListener());

                // The checkbox state is saved here when OK is pressed. The dialog itself is the
                // sender, so the checkbox is looked up through it.
                alertDialog.SetButton("OK", (s, ev) =>
                {
                    AlertDialog alertDialogInstance = s as AlertDialog;
                    if (alertDialogInstance != null)
                    {
                        //Extract information from alert dialog
                        CheckBox cbxStopMessageInDialog = alertDialogInstance.FindViewById<CheckBox>(Resource.Id.cbxStopMessage);

                        bool isChecked = false;

                        if (cbxStopMessageInDialog != null)
                        {
                            isChecked = cbxStopMessageInDialog.Checked;
                            SetStopMessagesFlag(isChecked);
                        }
                    }
                });

                alertDialog.Show();

            }
        }

        /// <summary>
        /// Writes the flag to the private preferences file named by the ApplicationPrefs resource,
        /// under the key from CannotAdd2CheckerStopMessage. GetStopMessageFlag reads the same two
        /// resources.
        /// </summary>
        private void SetStopMessagesFlag(bool isStop)
        {
            string prefName = Android.App.Application.Context.GetString(Resource.String.ApplicationPrefs);
            string stopMessagesFlag = Android.App.Application.Context.GetString(Resource.String.CannotAdd2CheckerStopMessage);

            using (var sharedReference = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                using (var sharedPreferenceEditorReference = sharedReference.Edit())
                {
                    sharedPreferenceEditorReference.PutBoolean(stopMessagesFlag, isStop);
                    // Apply writes the change to disk in the background, and the in-memory
                    // preferences update at once for the next read.
                    sharedPreferenceEditorReference.Apply();
                }
            }
        }

        private bool GetStopMessageFlag()
        {
            string prefName = Android.App.Application.Context.GetString(Resource.String.ApplicationPrefs);
            string stopMessagesFlag = Android.App.Application.Context.GetString(Resource.String.CannotAdd2CheckerStopMessage);

            using (var sharedReference = Android.App.Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {

                // Defaults to false, so the notice shows until the user has opted out.
                return sharedReference.GetBoolean(stopMessagesFlag, false);
            }
        }


        /// <summary>
        /// Switches to the interaction page by building a new ViewPageListenerForActionBar on the
        /// activity's action bar. It calls that listener's OnPageSelected with index 2 directly and
        /// then registers the listener on the pager.
        /// </summary>
        public void ChangeTab(MainActivity currentStateOfActivity,int i)
        {           
            #region actionbar
            currentStateOfActivity.viewpage = new ViewPageListenerForActionBar(currentStateOfActivity.ActionBar);


            currentStateOfActivity.viewpage.OnPageSelected(2);

            currentStateOfActivity.pager.SetOnPageChangeListener(currentStateOfActivity.viewpage);
            #endregion
        }
        public override void OnResume ()
        {
            base.OnResume ();
        }


        /// <summary>
        /// Picks the layout by item type: brand details, a brand list, or prescribed-info details.
        /// Any exception is shown only as a generic toast, and the views keep whatever state they
        /// had reached.
        /// </summary>
        public void GetDetails (DrugInteractionApp.ViewModel.CategoryViewModel currentItem)
        {
            try {
                _btnPriceInfoAndBrandInfo.Visibility = ViewStates.Visible;
                switch (currentItem.Type)
                {
                // Brand info is loaded by brand id, company id and name. The same object goes into
                // both prescribingInfo and detailInfo before prescribingAndDetailInfo reads
                // detailInfo.
                case CategoryType.Brand:
                        _companyBrands.Visibility = ViewStates.Gone;
                        _fragmentDetails.Visibility = ViewStates.Visible;
                        _btnDrugInteraction.Visibility = ViewStates.Visible;
                    prescribingInfo = BrandInfoViewModel_Droid.GetBrandInfo (currentItem.Id,currentItem.CompanyId, currentItem.Name);
                    detailInfo = prescribingInfo;
                        prescribingAndDetailInfo();
                        {
                            // A non-zero ContentId shows the content as plain coloured text and
                            // forces it visible. Otherwise the content is parsed as HTML, and its
                            // visibility stays as prescribingAndDetailInfo set it, hidden when
                            // empty.
                            if (prescribingInfo.ContentId != 0)
                            {
                                SpannableString ss = new SpannableString(prescribingInfo.Content);

                                ss.SetSpan(new ForegroundColorSpan(Color.Purple), 0, ss.Length(),
                                           SpanTypes.ExclusiveExclusive);
                                ss.SetSpan(new RelativeSizeSpan(1f), 0, ss.Length(), SpanTypes.ExclusiveExclusive);

                                _txtContents.Visibility = ViewStates.Visible;
                                _txtContents.SetText(ss, TextView.BufferType.Normal);
                                _txtContents.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
                            }
                            else
                            {
                                _txtContents.SetText(Html.FromHtml(prescribingInfo.Content), TextView.BufferType.Normal);
                            }
                        }
                    break;

                case CategoryType.TherapeuticCategory:
                        _companyBrands.Visibility = ViewStates.Visible;
                        _fragmentDetails.Visibility = ViewStates.Gone;
                        // selectionOfContentTiteOrThrepaticCategory sets this same view again,
                        // this time with styled text, before it builds the count line.
                        _txtComanyNameForBrand.Text = currentItem.Name;
                        _txtSearchBrandOfCompany.Hint = "Search Brands";
                        selectionOfContentTiteOrThrepaticCategory(currentItem);

                        filterdListOfBrands = listOfBrands;
                        _btnDrugInteraction.Visibility = ViewStates.Gone;
                       
                        break;
                case CategoryType.Company:
                        _companyBrands.Visibility = ViewStates.Visible;
                        _fragmentDetails.Visibility = ViewStates.Gone;
                        selectionOfContentTiteOrThrepaticCategory(currentItem);
                        _btnDrugInteraction.Visibility = ViewStates.Gone;

                        break;
                // IsBrandwise returns the stored category. A brandwise title lists its brands; any
                // other title loads prescribed info for the category and shows the detail panel.
                case CategoryType.ContentTitle:
                        DrugInteractionApp.DAL.ItemCategory item = currentItem.IsBrandwise();
                        if (item.IsBrandwise)
                        {
                            // Set before the list is built, so
                            // selectionOfContentTiteOrThrepaticCategory takes its
                            // non-brandwise-title style on this path.
                            isCheckBrandwiseOrNot = false;
                            _companyBrands.Visibility = ViewStates.Visible;
                            _fragmentDetails.Visibility = ViewStates.Gone;
                            selectionOfContentTiteOrThrepaticCategory(currentItem);

                        }
                        else
                        {
                            isCheckBrandwiseOrNot = true;
                            detailInfo = PrescribedInfoViewModel_Droid.GetPrescriptionInfo(item,currentItem.Name);
                            prescribingAndDetailInfo();
                            _companyBrands.Visibility = ViewStates.Gone;
                            _fragmentDetails.Visibility = ViewStates.Visible;
                        }
                        break;
                case CategoryType.ContentTitleSynonym:
                        // Only the parameter is replaced, so the CurrentItem field keeps the
                        // synonym entry. Bookmarks, analytics and the interaction lookup therefore
                        // still use the synonym's name. When there is no target category, nothing
                        // but the price button is set up.
                        var synonym = currentItem = currentItem.SynonymCategory;
                        if (synonym != null)
                        {
                            GetDetails(synonym);
                        }

                    break;
                }
            }catch(System.Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "An error occured.", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Needs detailInfo to be set. Its PrescribedInfoHeaders, HeaderColours and
        /// PrescribedInfoDetail lists are read with the same index, so they must be equal in
        /// length.
        /// </summary>
        public void prescribingAndDetailInfo()
        {
            _txtThrepateicCategory.Text = detailInfo.TherapeuticCategory;
            _txtThrepateicCategory.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            // Content is hidden when it is null or empty. GetDetails may then override this for
            // brands.
            _txtContents.Visibility = String.IsNullOrEmpty(detailInfo.Content) ? ViewStates.Gone : ViewStates.Visible;
            _txtContents.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            _txtDrugCategory.Text = detailInfo.DrugCategory;
            _txtDrugCategory.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            // The drug category line is hidden when its text is empty.
            _txtDrugCategory.Visibility = _txtDrugCategory.Text == "" ? ViewStates.Gone : ViewStates.Visible;
            _txtDosageDetails.SetText(Html.FromHtml(detailInfo.DosageDetail), TextView.BufferType.Normal);
            _txtDosageDetails.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
           

            // Each section adds a header and then its detail, both with Id i. For three sections
            // the children are H0, D0, H1, D1, H2, D2, and GetViewOfRunTimeTextView depends on
            // this order.
            for (int i = 0; i <= detailInfo.PrescribedInfoHeaders.Count - 1; i++)
            {
                headerTextView = new TextView(this.Activity.ApplicationContext);
                headerTextView.Id = i;
                SpannableString _ss = new SpannableString(detailInfo.PrescribedInfoHeaders[i]);

                // Color.ParseColor throws on a colour string it cannot parse. In GetDetails that
                // ends in the error toast.
                _ss.SetSpan(new ForegroundColorSpan(Color.ParseColor(detailInfo.HeaderColours[i])), 0, _ss.Length(),
                           SpanTypes.ExclusiveExclusive);
                _ss.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                _ss.SetSpan(new RelativeSizeSpan(1.2f), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                // -2 is WrapContent for both width and height.
                headerTextView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(-2, -2);
                headerTextView.SetText(_ss, TextView.BufferType.Normal);
                headerTextView.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
                headerTextView.Clickable = true;

                _linearLayoutTextView.AddView(headerTextView);

                detailTextView = new TextView(this.Activity.ApplicationContext);
                detailTextView.Id = i;

                detailTextView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(-2, -2);
                    detailTextView.SetText(Android.Text.Html.FromHtml(detailInfo.PrescribedInfoDetail[i]), TextView.BufferType.Normal);
                detailTextView.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
                detailTextView.SetTextColor(Color.Black);

                _linearLayoutTextView.AddView(detailTextView);

                // Tapping a header shows or hides only the detail that follows it.
                headerTextView.Click += Tv_Click;
                
            }

            switch (detailInfo.Type)
            {
                case DetailType.BrandInfo:
                {
                        var brandDetail = detailInfo as BrandInfoViewModel;
                        // If the object is not a BrandInfoViewModel, the brand header,
                        // alternatives and prices are all skipped.
                        if (brandDetail == null) break;
                        SpannableString _ss = new SpannableString(detailInfo.ExtractBrandName());

                        _ss.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                        _ss.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                        _ss.SetSpan(new RelativeSizeSpan(1.2f), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                        _txtBrandName.SetText(_ss, TextView.BufferType.Normal);
                        _txtBrandName.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);


                        // A space separates the brand name from the company name that is appended
                        // after it.
                        _txtBrandName.Append(" ");

                        SpannableString _ss2 = new SpannableString(brandDetail.CompanyName);

                        _ss2.SetSpan(new ForegroundColorSpan(Color.Black), 0, _ss2.Length(), SpanTypes.ExclusiveExclusive);
                        _ss2.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, _ss2.Length(), SpanTypes.ExclusiveExclusive);
                        _ss2.SetSpan(new RelativeSizeSpan(1f), 0, _ss2.Length(), SpanTypes.ExclusiveExclusive);

                        _txtBrandName.Append(_ss2);
                        prescribingInfo = brandDetail;

                        listOfAlternatives();
                        // Each price becomes a string, and joining them with <br/> before the HTML
                        // parse puts each price on its own line. The price text stays hidden until
                        // the price button is pressed.
                        var prices = (from x in brandDetail.Prices select x.ToString()).ToArray();

                        var _prices = string.Join("<br/>", prices);
                        _txtPriceInfo.SetText(Html.FromHtml(_prices), TextView.BufferType.Normal);
                    }
                break;

                case DetailType.PrescribedInfo:

                    if (detailInfo is PrescribedInfoViewModel)
                    {
                        SpannableString _ss = new SpannableString(detailInfo.Title);

                        _ss.SetSpan(new ForegroundColorSpan(Color.Purple), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                        _ss.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                        _ss.SetSpan(new RelativeSizeSpan(1.2f), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);

                        _txtBrandName.SetText(_ss, TextView.BufferType.Normal);
                        _txtBrandName.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);

                        _txtContents.Visibility = ViewStates.Gone;

                        // The button shows the info drawable, because for prescribed info it
                        // toggles the section block rather than the prices.
                        _btnPriceInfoAndBrandInfo.SetBackgroundResource(Resource.Drawable.BtnInfo_Pressed);                       

                        listOfAlternatives();

                    }
                        break;
            }

        }

        /// <summary>
        /// Rebuilds the brand list on each text change. Matches that start with the search text
        /// come first, ignoring case, followed by matches that contain it case-sensitively. Empty
        /// text matches every brand.
        /// </summary>
        void _txtSearchBrandOfCompany_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if(e.Text!=null && listOfBrands != null)
            {
                string _searching = Convert.ToString(e.Text);
                filterdListOfBrands = listOfBrands.Where(x => x.DrugName.StartsWith(_searching, StringComparison.OrdinalIgnoreCase)).ToList();
                var generalsearch = listOfBrands.Where(x => x.DrugName.Contains(_searching)).ToList();
                // Example: "pa" over Panadol, Apap and Spa gives Panadol from the prefix test,
                // then Apap and Spa from the case-sensitive contains test. Distinct drops any
                // brand found by both tests, so prefix matches keep their place at the front.
                filterdListOfBrands = generalsearch != null ? filterdListOfBrands.Concat(generalsearch).Distinct().ToList() : filterdListOfBrands;

                companyBrandsAdapter = new CompanyBrandsAdapter(MainActivity.ActivityContext, filterdListOfBrands,CurrentItem);
                UpdateBrandListCount();
                // A new adapter is made for each change, and the count is updated from the new
                // filtered list before the list is rebound.
                _listBrandsOfCompany.Adapter = companyBrandsAdapter;

                MainActivity mainActivity = this.Activity as MainActivity;
                if (mainActivity != null)
                {
                    if (mainActivity != null)
                    {
                        if (mainActivity._scrollView != null)
                        {
                            // Scrolls the activity's scroll view back to the top so the filtered
                            // results are in view.
                            mainActivity._scrollView.FullScroll(FocusSearchDirection.Up);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the count line from the title view's text. Example: 12 of 12 shown gives "12
        /// brands of X", 1 of 1 gives "1 brand of X", and 3 of 12 gives "3/12 matched".
        /// </summary>
        private void UpdateBrandListCount()
        {
            string itemName = _txtComanyNameForBrand != null ? _txtComanyNameForBrand.Text : "Selection" ;

            int totalCount = listOfBrands == null ? 0 : listOfBrands.Count;
            int filteredCount = filterdListOfBrands == null ? 0 : filterdListOfBrands.Count;

            if(countTxt != null)
            {

                string _brandCountString = totalCount == filteredCount ? $"{totalCount} brand{(totalCount > 1 ? "s":"")} of {itemName}" : $"{filteredCount}/{totalCount} matched";

                countTxt.SetText(_brandCountString, TextView.BufferType.Normal);
            }
        }
        /// <summary>
        /// For prescribed info, the button shows or hides the whole section block. For other items,
        /// it swaps the price text with the dosage details, so only one of the two is visible at a
        /// time.
        /// </summary>
        void _btnPriceInfoAndBrandInfo_Click(object sender, EventArgs e)
        {
            if (detailInfo != null && detailInfo.Type == DetailType.PrescribedInfo)
            {
                _btnPriceInfoAndBrandInfo.SetBackgroundResource(Resource.Drawable.BtnInfo_Pressed);
                _linearLayoutTextView.Visibility = _linearLayoutTextView.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
                //analytics
                firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                bundles.PutString("Brand", CurrentItem.Name);
                firebaseAnalytics.LogEvent("brand_infobtn_clicked", bundles);

            }
            else
            {
                //analytics
                firebaseAnalytics = FirebaseAnalytics.GetInstance(MainActivity.ActivityContext);
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                bundles = new Bundle();
                bundles.PutString("User_Phone_Number", AppProfileViewModel.PhoneNumber);
                bundles.PutString("Brand", CurrentItem.Name);
                firebaseAnalytics.LogEvent("pricebtn_clicked", bundles);
                _btnPriceInfoAndBrandInfo.SetBackgroundResource(Resource.Drawable.BtnPrice_Pressed);
                if (_txtPriceInfo.Visibility == ViewStates.Gone)
                {
                    _txtPriceInfo.Visibility = ViewStates.Visible;
                    _txtDosageDetails.Visibility = ViewStates.Gone;
                }
                else
                {
                    _txtPriceInfo.Visibility = ViewStates.Gone;
                    _txtDosageDetails.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// The header's Id is its section index, which leads to the detail view placed right after
        /// it.
        /// </summary>
        private void Tv_Click(object sender, EventArgs e)
        {
                     
            var headerId = (sender as TextView).Id;

            var detailView = GetViewOfRunTimeTextView(headerId);


            // IsShown is false when the view or any ancestor is not visible. So if the whole
            // section block is hidden, this sets the detail visible, but nothing appears until the
            // block is shown.
            if (detailView.IsShown)
            {
                detailView.Visibility = ViewStates.Gone;                
            }
            else
            {
                detailView.Visibility = ViewStates.Visible;
                
            }
            

        }
        /// <summary>
        /// Runs after the sections are built and needs detailInfo. It counts visible and hidden
        /// details and then sets them all to one state: all shown become hidden, and anything else
        /// becomes shown.
        /// </summary>
        private void _linearLayoutDetail_Click(object sender, EventArgs e)
        {
            bool showAll = true;
            int hiddenCount = 0;
            int shownCount = 0;

            for (int i = 0; i < detailInfo.PrescribedInfoDetail.Count; i++)
            {
                var viewOfTextView = GetViewOfRunTimeTextView(i);

                // IsShown also counts a detail as hidden when the section block itself is hidden.
                // In that case every detail is set visible.
                if (!viewOfTextView.IsShown)
                {
                    hiddenCount++;

                }

                if (viewOfTextView.IsShown)
                {
                    shownCount++;
                    
                }

                // showAll starts true, so a mix of shown and hidden details leads to all of them
                // being shown.
                if (shownCount == detailInfo.PrescribedInfoDetail.Count)
                {
                    showAll = false;
                    
                }

                if (hiddenCount == detailInfo.PrescribedInfoDetail.Count)
                {
                    showAll = true;
                    
                }
               
            }

            for (int i = 0; i < detailInfo.PrescribedInfoDetail.Count; i++)
            {
                var viewOfTextView = GetViewOfRunTimeTextView(i);
                if (showAll)
                {
                    viewOfTextView.Visibility = ViewStates.Visible;
                }
                else
                {
                    viewOfTextView.Visibility = ViewStates.Gone;                    
                }
            }
            shownCount = 0;
            hiddenCount = 0;
        }

        /// <summary>
        /// Returns the child right after the view with id i. Example: for id 1 the header sits at
        /// index 2, so the child at index 3 is returned. If no view has that id, IndexOfChild gives
        /// -1 and the first child is returned.
        /// </summary>
        public View GetViewOfRunTimeTextView(int i)
        {

          var  headerView = _linearLayoutTextView.FindViewById(i) as TextView;

            int index = _linearLayoutTextView.IndexOfChild(headerView);
            int viewIndex = index + 1;

           return _linearLayoutTextView.GetChildAt(viewIndex);
          

          
        }

       
        /// <summary>
        /// Each call adds and commits a new SearchBarAndAlternatives into the listOfAlternatives
        /// container. Only the latest one is kept in fragmet.
        /// </summary>
        public void listOfAlternatives()
        {
            fragmet = new SearchBarAndAlternatives();
            var fragmantTransaction = this.FragmentManager.BeginTransaction();
            fragmantTransaction.Add(Resource.Id.listOfAlternatives, fragmet);
            fragmantTransaction.Commit();
        }

        /// <summary>
        /// Styles the item name as the list title, loads its brands, binds them unfiltered, and
        /// updates the count. The title must be set before UpdateBrandListCount, because the count
        /// line reads it.
        /// </summary>
        public void selectionOfContentTiteOrThrepaticCategory(DrugInteractionApp.ViewModel.CategoryViewModel currentItem)
        {
            SpannableString _ss = new SpannableString(currentItem.Name);

            _ss.SetSpan(new ForegroundColorSpan(Color.Black), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
            _ss.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
            _ss.SetSpan(new RelativeSizeSpan(0.8f), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);

            // Therapeutic categories get bold italic. Content titles get purple when
            // isCheckBrandwiseOrNot is true and black when it is false.
            if (currentItem.Type == CategoryType.TherapeuticCategory)
            {
                _ss.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
            }
            else if(currentItem.Type == CategoryType.ContentTitle && isCheckBrandwiseOrNot)
            {
                _ss.SetSpan(new ForegroundColorSpan(Color.Purple), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
                _ss.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
            }
            else if(currentItem.Type == CategoryType.ContentTitle && !isCheckBrandwiseOrNot)
            {
                _ss.SetSpan(new ForegroundColorSpan(Color.Black), 0, _ss.Length(), SpanTypes.ExclusiveExclusive);
            }

            _txtComanyNameForBrand.SetText(_ss, TextView.BufferType.Normal);

            listOfBrands = DrugInteractionApp.ViewModel.CategoryViewModel.GetBrand(currentItem);
            filterdListOfBrands = listOfBrands;
            companyBrandsAdapter = new CompanyBrandsAdapter(MainActivity.ActivityContext, filterdListOfBrands,currentItem);
            UpdateBrandListCount();
            _listBrandsOfCompany.Adapter = companyBrandsAdapter;


            // Each call adds this handler to ItemClick again.
            _listBrandsOfCompany.ItemClick += _listBrandsOfCompany_ItemClick;
        }

        void _listBrandsOfCompany_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position is checked against the filtered list, because that is the list the
            // adapter shows.
            if(e.Position < filterdListOfBrands.Count)
            {

                DrugViewModel _vm = filterdListOfBrands.ElementAt(e.Position);

                // Finds the searchable entry by both drug id and company id, since the same brand
                // id can belong to more than one company. If none matches, null is passed on to
                // the activity.
                var curr_searchable = CategoryViewModel_Droid.AllSearchables.FirstOrDefault(x => x.Id == _vm.DrugId && x.CompanyId == _vm.CompanyId);

                MainActivity mainActivity = this.Activity as MainActivity;

                if (mainActivity != null)
                {
                    mainActivity.fragmentOfPrescribingInformaiton(curr_searchable);
                    // Any entries after the current one give way to the screen being opened.
                    mainActivity.AddNewSelectionToHistory(curr_searchable);
                }
            }
        }

       



    }
}
