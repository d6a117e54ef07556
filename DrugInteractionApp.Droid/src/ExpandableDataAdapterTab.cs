/*
 * Renders the selected drugs as an expandable list. Each group row shows a drug's brand name,
 * company, interaction count, a checkbox and an expand arrow. Each child row is a checkbox for one
 * of that drug's generics. All rows read straight from the static DrugViewModel.SelectedDrugs, so
 * no group or child objects are handed out. A checkbox click passes the drug or generic to
 * DrugViewModel.SetIsChecked, then installs fresh adapters on MainActivity's two list views so
 * both redraw from the updated shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Text;
using Android.Text.Style;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using static Android.Widget.ImageView;
using DrugInteractionApp.ViewModel;
using Android.Runtime;
using Android.OS;

namespace DrugInteractionApp.Droid
{
    public class ExpandableDataAdapterTab : BaseExpandableListAdapter
    {
        /// <summary>
        /// The hosting activity, used to inflate rows and passed on to the replacement adapters.
        /// </summary>
        Activity Context;
        protected List<DrugInteractHeaderList> DataList { get; set; }
        /// <summary>
        /// This field, checkbox and txtHeaderfrsttab hold the views of whichever group row was
        /// bound most recently, not of one particular row.
        /// </summary>
        Button indicatorImagebtn;
        CheckBox checkbox;
        List<DrugInteractChildList> generiChildList;

        protected List<DrugInteractChildList> frsttabgenericChildList { get; set; }
        public TextView txtHeaderfrsttab;
        ExpandableDataAdapter expandataadapter;
        ExpandableDataAdapterTab expandabledataadaptertab;
        public ExpandableDataAdapterTab(Activity newContext)
        {
            Context = newContext;
        }
        /// <summary>
        /// groupClickCount and childClickCount start at 1 and are only ever incremented, so each
        /// adapter instance handles at most one parent click and one child click. Every handled
        /// click swaps in a fresh adapter with these counters reset.
        /// </summary>
        int groupClickCount = 1,childClickCount=1;
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                if (view == null)
                {
                    // A recycled convertView is reused, so every widget below is set again for the
                    // new position rather than assumed blank.
                    view = Context.LayoutInflater.Inflate(Resource.Layout.firsttab_generic_mylist_view, null);
                }
                checkbox = view.FindViewById<CheckBox>(Resource.Id.chkboxparent);
                checkbox.Checked = (DrugViewModel.SelectedDrugs[groupPosition].IsChecked);
                // The handler is added on every bind, so a recycled checkbox can hold several
                // subscriptions to this instance. The groupClickCount check keeps the extra calls
                // from acting.
                checkbox.Click += Checkbox_Click;

                txtHeaderfrsttab = view.FindViewById<TextView>(Resource.Id.txtfirsttab_generic_mylist_view_row);

                string drugname = DrugViewModel.SelectedDrugs[groupPosition].ExtractBrandName();
                // The count is the row's own drug's, even when two selected entries share a brand
                // name. For example, NumOfInteractions 3 is shown as "[3]".
                var drug = DrugViewModel.SelectedDrugs[groupPosition];
                int count = 0;
                if (drug != null)
                {
                    count = drug.NumOfInteractions;
                }
                SpannableString counts = new SpannableString("[" + count.ToString() + "]");

                counts.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.Black), 0, counts.Length(), SpanTypes.ExclusiveExclusive);
                counts.SetSpan(new RelativeSizeSpan(0.8f), 0, counts.Length(), SpanTypes.ExclusiveExclusive);
                var countTextView = view.FindViewById<TextView>(Resource.Id.count_mylist_items);
                countTextView.SetText(counts, TextView.BufferType.Normal);
                
                SpannableString brandname = new SpannableString(drugname);
                brandname.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, brandname.Length(), SpanTypes.ExclusiveExclusive);
                brandname.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, brandname.Length(), SpanTypes.ExclusiveExclusive);
                brandname.SetSpan(new RelativeSizeSpan(1f), 0, brandname.Length(), SpanTypes.ExclusiveExclusive);

                SpannableString companyname = new SpannableString(DrugViewModel.SelectedDrugs[groupPosition].CompanyName);
                companyname.SetSpan(new ForegroundColorSpan(Color.Black), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                companyname.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                companyname.SetSpan(new RelativeSizeSpan(0.8f), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);

                txtHeaderfrsttab.SetText(brandname, TextView.BufferType.Normal);
                txtHeaderfrsttab.Append(" ");
                txtHeaderfrsttab.Append(companyname);
                // The header text is two sp below the app-wide MainActivity.fontsiz, so 16 becomes
                // 14.
                int fontsiz = MainActivity.fontsiz - 2;
                txtHeaderfrsttab.SetTextSize(Android.Util.ComplexUnitType.Sp, fontsiz);
                indicatorImagebtn = view.FindViewById<Button>(Resource.Id.btn_indicator);

                // The arrow drawable follows expansion: arrow_lightsilver when open, arrow_blue
                // when closed. Rows whose DrugType is "G" hide it with Invisible, so the arrow's
                // space stays in the layout.
                indicatorImagebtn.SetBackgroundResource(isExpanded ? Resource.Drawable.arrow_lightsilver : Resource.Drawable.arrow_blue);
                if (DrugViewModel.SelectedDrugs[groupPosition].DrugType == "G")
                {
                    indicatorImagebtn.Visibility = ViewStates.Invisible;
                }
                else
                {
                    indicatorImagebtn.Visibility = ViewStates.Visible;
                }
                // Stores the group position keyed by the checkbox's own id. Checkbox_Click reads
                // it back and unboxes it to find the drug.
                checkbox.SetTag(checkbox.Id, groupPosition);
            }
            catch (System.Exception e)
            {
                throw e;
            }

            return view;

        }

        private void Checkbox_Click(object sender, EventArgs e)
        {
            try
            {
                CheckBox cb = sender as CheckBox;
                int pos = (int)cb.GetTag(cb.Id);
                if (groupClickCount == 1)
                    {
                    DrugViewModel.SetIsChecked(DrugViewModel.SelectedDrugs[pos]);
                    expandabledataadaptertab = new ExpandableDataAdapterTab(Context);
                    // Both list views get new adapters that rebuild from the updated
                    // SelectedDrugs, each with its click counters back at 1.
                    MainActivity.exdablelistviewDrugAndGeneric.SetAdapter(expandabledataadaptertab);

                    expandataadapter = new ExpandableDataAdapter(Context);
                    MainActivity.exlistview.SetAdapter(expandataadapter);

                    groupClickCount++;
                    var mainActivity = Context as MainActivity;
                    // If SelectedDrugs is empty after the change, the activity's select-all box is
                    // cleared when present.
                    if (Context != null && DrugViewModel.SelectedDrugs.Count == 0)
                    {
                        if (mainActivity.chkboxSelectAll != null)
                        {
                            mainActivity.chkboxSelectAll.Checked = false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                
                throw ex;
            }
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {

                view = Context.LayoutInflater.Inflate(Resource.Layout.firsttab_generic_mylist_subview, null);
            }
            CheckBox check = view.FindViewById<CheckBox>(Resource.Id.chkboxchild);
            // This indexes Generics directly. The list only asks for children below
            // GetChildrenCount, which is 0 when Generics is null.
            check.Checked = (DrugViewModel.SelectedDrugs[groupPosition].Generics[childPosition].IsChecked);
            check.Click += Chkchild_Click;
            if (DrugViewModel.SelectedDrugs[groupPosition].Generics!=null)
            {
                SpannableString genericname = new SpannableString(DrugViewModel.SelectedDrugs[groupPosition].Generics[childPosition].DrugName);
                genericname.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, genericname.Length(), SpanTypes.ExclusiveExclusive);
                genericname.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, genericname.Length(), SpanTypes.ExclusiveExclusive);
                genericname.SetSpan(new RelativeSizeSpan(1f), 0, genericname.Length(), SpanTypes.ExclusiveExclusive);
                check.SetText(genericname, TextView.BufferType.Normal);
                int fontsiz = MainActivity.fontsiz - 2;
                check.SetTextSize(Android.Util.ComplexUnitType.Sp, fontsiz);
            }
            
            // The tag packs both positions as "group||child", so group 2, child 0 gives "2||0" for
            // Chkchild_Click to split apart.
            string chidpos = groupPosition.ToString() + "||" + childPosition.ToString();
            check.SetTag(check.Id, chidpos);
            return view;
        }
        public override int GetChildrenCount(int groupPosition)
        {
            if (DrugViewModel.SelectedDrugs[groupPosition].Generics==null)
            {
                return 0;
            }
            else
            {
                return DrugViewModel.SelectedDrugs[groupPosition].Generics.Count;
            }
          
        }

        /// <summary>
        /// The child position parsed by the most recent child click.
        /// </summary>
        private int tagChildPosition;
        private void Chkchild_Click(object sender, EventArgs e)
        {
            try
            {
                string positionTag = (string)(sender as CheckBox).GetTag((sender as CheckBox).Id);
                // Splitting "2||0" on "||" yields "2" and "0". The first picks the drug and the
                // second picks the generic within it.
                string[] positions = positionTag.Split(new[] { "||", "\n" }, StringSplitOptions.None);
                int groupPosition = Int32.Parse(positions[0]);
                tagChildPosition = Int32.Parse(positions[1]);

                var generics = DrugViewModel.SelectedDrugs[groupPosition].Generics;
                // Acts only when the drug has generics and this instance has not yet handled a
                // child click.
                if (generics != null && generics.Count > 0 && childClickCount==1)
                {
                    DrugViewModel.SetIsChecked(generics[tagChildPosition]);
                    expandabledataadaptertab = new ExpandableDataAdapterTab(Context);
                    MainActivity.exdablelistviewDrugAndGeneric.SetAdapter(expandabledataadaptertab);

                    expandataadapter = new ExpandableDataAdapter(Context);
                    MainActivity.exlistview.SetAdapter(expandataadapter);
                    childClickCount++;
                }
          
            }
            catch (Exception)
            {

                throw;
            }
        }
        public override int GroupCount
        {
            get { return DrugViewModel.SelectedDrugs.Count; }
        }
        /// <summary>
        /// Returns false and an empty string when generiChildList is empty. Otherwise it copies the
        /// checked flag and text of the entry at childPosition.
        /// </summary>
        private void GetChildViewHelper(int groupPosition, int childPosition, out bool isChecked, out string Value)
        {
            var tempIsChecked = false;
            var tempValue = "";
            if (generiChildList.Count != 0)
            {
                tempIsChecked = generiChildList[childPosition].isCheckChildGeneric;
                tempValue = generiChildList[childPosition].tabChildGeneric;
            }
            isChecked = tempIsChecked;
            Value = tempValue;
        }
        /// <summary>
        /// Rows are drawn from SelectedDrugs inside GetGroupView and GetChildView, so no backing
        /// object is returned here or from GetGroup.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;

        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        /// <summary>
        /// IDs are the positions themselves, reported as stable through HasStableIds.
        /// </summary>
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }
    }
}
