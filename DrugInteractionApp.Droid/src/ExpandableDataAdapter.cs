/*
 * Feeds an Android expandable list with drug interaction results read from the static
 * InteractionViewModel.FilteredInteractions list. Each interaction is one group: its header row
 * shows the brands on the first and second side of the interaction as styled spans, and its single
 * child row shows severity, effect, management, mechanism and a reference text that a button shows
 * or hides. Both view methods reuse the recycled convertView and clear its text before appending
 * to it. The child row also keeps a ViewHolder in its Tag, created once per inflated row. Text
 * sizes follow MainActivity.fontsiz, with headers two sp larger than the details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DrugInteractionApp.Views;
using static Android.Views.View;
using Android;
using Android.Runtime;
using Android.Text.Style;
using Android.Nfc;
using Android.Text;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Group positions index straight into FilteredInteractions, so NotifyDataSetChanged must
    /// follow any change to that list; otherwise the list may ask for a position past its end.
    /// </summary>
    public class ExpandableDataAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Supplies the LayoutInflater for both row layouts and is passed on to ViewHolder.Bind.
        /// </summary>
        private readonly Activity Context;
        Button btnHeaderFirst;
        /// <summary>
        /// These header fields are reassigned on every GetGroupView call, so they always point at
        /// the views of the group row bound most recently, not at any particular group.
        /// </summary>
        public TextView headerfirst;
        TextView headersecond;
        TextView headerfirstgeneric;
        TextView headersecondgeneric;

        protected List<DrugInteractHeaderList> OldDataList;
        /// <summary>
        /// Like the header fields, these point at the views of the child row that GetChildView
        /// bound last.
        /// </summary>
        public TextView txtSeverity;
        public TextView txtEffect;
        public TextView txtManagemnt;
        public TextView txtMechanism;

        /// <summary>
        /// GetChildView writes vh and row on every call; GetGroupView uses its own local row
        /// instead.
        /// </summary>
        ViewHolder vh;
        View row;
        public ExpandableDataAdapter(Activity newContext)
        {
            Context = newContext;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
          
            // A non-null convertView is a recycled header row whose four TextViews are reused as
            // they are.
            View row = convertView;
            try
            {

                if (row == null)
                {
                 // The layout is inflated with no parent, so layout parameters declared on its
                 // root element are not applied.
                 row = Context.LayoutInflater.Inflate(Resource.Layout.InteractionResultFirstHeading, null);

                }
                headerfirst = row.FindViewById<TextView>(Resource.Id.txtdrugInteractions1);
                headersecond = row.FindViewById<TextView>(Resource.Id.txtdrugInteractions2);
                headerfirstgeneric = row.FindViewById<TextView>(Resource.Id.txtgenericInteractions1);
                headersecondgeneric = row.FindViewById<TextView>(Resource.Id.txtgenericInteractions2);
                // A recycled row still holds the previous group's spans, and everything below uses
                // Append, so all four fields must be emptied first.
                string s = string.Empty;
                headerfirst.SetText(s, TextView.BufferType.Normal);
                headersecond.SetText(s, TextView.BufferType.Normal);
                headerfirstgeneric.SetText(s, TextView.BufferType.Normal);
                headersecondgeneric.SetText(s, TextView.BufferType.Normal);

                List<DrugViewModel> firstBrands = InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands;
                // With 3 brands this is 1, so line breaks follow entries 0 and 1 but not entry 2;
                // with 1 brand it is -1 and no break is added.
                int lastIndexWithBreak = firstBrands.Count - 2;
                for (int brandIndex = 0; brandIndex < firstBrands.Count; brandIndex++)
                {
                    SpannableString content1 = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands[brandIndex].ExtractBrandName());
                    // Each span covers the whole string and is exclusive at both ends, so text
                    // appended afterwards does not pick up its colour, weight or size.
                    content1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, content1.Length(), SpanTypes.ExclusiveExclusive);
                    content1.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, content1.Length(), SpanTypes.ExclusiveExclusive);
                    content1.SetSpan(new RelativeSizeSpan(1.0f), 0, content1.Length(), SpanTypes.ExclusiveExclusive);

                    SpannableString content2 = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands[brandIndex].CompanyName);
                    content2.SetSpan(new ForegroundColorSpan(Color.Black), 0, content2.Length(), SpanTypes.ExclusiveExclusive);
                    content2.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, content2.Length(), SpanTypes.ExclusiveExclusive);
                    content2.SetSpan(new RelativeSizeSpan(0.8f), 0, content2.Length(), SpanTypes.ExclusiveExclusive);

                    SpannableString content = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands[brandIndex].GenericNames);
                    content.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, content.Length(), SpanTypes.ExclusiveExclusive);
                    content.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, content.Length(), SpanTypes.ExclusiveExclusive);
                    // Generic names are drawn at 0.6 of the base size, below the brand name at 1.0
                    // and the company name at 0.8.
                    content.SetSpan(new RelativeSizeSpan(0.6f), 0, content.Length(), SpanTypes.ExclusiveExclusive);

                    // Each entry is written as "Brand Company", a line break, then its generic
                    // names, for example "Brand X Maker Y\ngeneric a, b".
                    headerfirst.Append(content1);
                    headerfirst.Append(" ");
                    headerfirst.Append(content2);
                    headerfirst.Append("\n");
                    headerfirst.Append(content);                 
                    if(brandIndex <= lastIndexWithBreak && lastIndexWithBreak != -1)
                    {
                        headerfirst.Append("\n");
                    }
                  
                }
                // An empty brand list hides the view completely, so that side takes no space in
                // the header.
                headerfirst.Visibility = InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                if (InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands != null)
                {

                    // Drug names are separated by a line break, with none after the last one.
                    for (int DrugInteractCount1 = 0; DrugInteractCount1 < InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands.Count; DrugInteractCount1++)
                    {
                        // This second list shows only each brand's DrugName, one per line, in the
                        // same colour as the brand names.
                        SpannableString content = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands[DrugInteractCount1].DrugName);
                        content.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, content.Length(), SpanTypes.ExclusiveExclusive);
                        content.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, content.Length(), SpanTypes.ExclusiveExclusive);
                        content.SetSpan(new RelativeSizeSpan(1.0f), 0, content.Length(), SpanTypes.ExclusiveExclusive);

                        headerfirstgeneric.Append(content);
                        if (DrugInteractCount1 < InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands.Count - 1)
                        {
                            headerfirstgeneric.Append("\n");
                        }

                    }
                }

                headerfirstgeneric.Visibility = InteractionViewModel.FilteredInteractions[groupPosition].FirstBrands.Count == 0 ? ViewStates.Gone : ViewStates.Visible;

                // As in the first list, a line break goes between entries but not after the last
                // one.
                for (int DrugInteractCount1 = 0; DrugInteractCount1 < InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands.Count; DrugInteractCount1++)
                {
                    // The second side is laid out exactly like the first, with the same three
                    // spans per entry, so both sides of the interaction look the same.
                    SpannableString content1 = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands[DrugInteractCount1].ExtractBrandName());
                    content1.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, content1.Length(), SpanTypes.ExclusiveExclusive);
                    content1.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, content1.Length(), SpanTypes.ExclusiveExclusive);
                    content1.SetSpan(new RelativeSizeSpan(1.0f), 0, content1.Length(), SpanTypes.ExclusiveExclusive);

                    SpannableString content2 = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands[DrugInteractCount1].CompanyName);
                    content2.SetSpan(new ForegroundColorSpan(Color.Black), 0, content2.Length(), SpanTypes.ExclusiveExclusive);
                    content2.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, content2.Length(), SpanTypes.ExclusiveExclusive);
                    content2.SetSpan(new RelativeSizeSpan(0.8f), 0, content2.Length(), SpanTypes.ExclusiveExclusive);

                    SpannableString content = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands[DrugInteractCount1].GenericNames);
                    content.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, content.Length(), SpanTypes.ExclusiveExclusive);
                    content.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, content.Length(), SpanTypes.ExclusiveExclusive);
                    content.SetSpan(new RelativeSizeSpan(0.6f), 0, content.Length(), SpanTypes.ExclusiveExclusive);

                    headersecond.Append(content1);
                    headersecond.Append(" ");
                    headersecond.Append(content2);
                    headersecond.Append("\n");
                    headersecond.Append(content);

                    if (DrugInteractCount1 < InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands.Count - 1)
                    {
                        headersecond.Append("\n");
                    }

                }
                // Hidden when the second side has no brands, in the same way as the first side.
                headersecond.Visibility = InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands.Count == 0 ? ViewStates.Gone : ViewStates.Visible;

                if (InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands != null)
                {
                    for (int DrugInteractCount1 = 0; DrugInteractCount1 < InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands.Count; DrugInteractCount1++)
                    {
                        // Each of the second side's DrugName values goes into headersecondgeneric,
                        // built the same way as headerfirstgeneric.
                        SpannableString content2 = new SpannableString(InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands[DrugInteractCount1].DrugName);
                        content2.SetSpan(new ForegroundColorSpan(Color.ParseColor("#ff0066")), 0, content2.Length(), SpanTypes.ExclusiveExclusive);
                        content2.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, content2.Length(), SpanTypes.ExclusiveExclusive);
                        content2.SetSpan(new RelativeSizeSpan(1.0f), 0, content2.Length(), SpanTypes.ExclusiveExclusive);

                        headersecondgeneric.Append(content2);
                        if (DrugInteractCount1 < InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands.Count - 1)
                        {
                            headersecondgeneric.Append("\n");
                        }
                    }
                }
                headersecondgeneric.Visibility = InteractionViewModel.FilteredInteractions[groupPosition].SecondBrands.Count == 0 ? ViewStates.Gone : ViewStates.Visible;

                // Headers use the user's font size plus 2 sp, so with fontsiz 14 the headers are
                // 16 sp while child details stay at 14 sp.
                int size = MainActivity.fontsiz + 2;
                headerfirst.SetTextSize(ComplexUnitType.Sp, size);
                headersecond.SetTextSize(ComplexUnitType.Sp, size);
                headerfirstgeneric.SetTextSize(ComplexUnitType.Sp, size);
                headersecondgeneric.SetTextSize(ComplexUnitType.Sp, size);
            }
            catch (Exception)
            {
              

                 // A bare throw passes the exception on to the list with its original stack trace.
                 throw;
               
              

            }
       


            return row;
        }
        /// <summary>
        /// This adds nothing to the base behaviour; calling it makes the list query GroupCount
        /// again and rebind its visible rows.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        /// <summary>
        /// Reads the int that Bind stored on a button under the button's own Id as key; the cast
        /// throws when no such tag is set.
        /// </summary>
        void Btn_Click1(object sender, EventArgs e)
        {
          
          
            Button btn = sender as Button;
            try
            {

                var tag = (int)btn.GetTag(btn.Id);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the single detail row of a group. Text comes from GetChildViewHelper, each field
        /// gets a bold label, and the ViewHolder attached when the row was inflated is then bound
        /// to the group's reference.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            row = convertView;
            // The labels are rebuilt on every call, and they cover exactly the label text, so the
            // value appended after a label keeps the TextView's default style.
            string severityLabelText = "Severity: ";
            string effectLabelText = "Effect: ";
            string managementLabelText = "Management: ";
            string mechanismLabelText = "Mechanism: ";
            SpannableString severityLabel;
            SpannableString effectLabel;
            SpannableString managementLabel;
            SpannableString mechanismLabel;
            severityLabel = new SpannableString(severityLabelText);
            effectLabel = new SpannableString(effectLabelText);
            managementLabel = new SpannableString(managementLabelText);
            mechanismLabel = new SpannableString(mechanismLabelText);
            string severity, effect, management, mech, references;
         
            

            // Only a newly inflated row gets a ViewHolder; a recycled row already carries one in
            // its Tag, read back below.
            if (row == null)
            {
                row = Context.LayoutInflater.Inflate(Resource.Layout.ChildInteractionResult, null);
                vh = new ViewHolder();
                vh.Initialize(row);
                row.Tag = vh;
            }            

            // childPosition is passed through but not used, because every group has exactly one
            // child.
            GetChildViewHelper(groupPosition, childPosition, out severity, out effect, out management, out mech, out references);

            severityLabel.SetSpan(new ForegroundColorSpan(Color.Black), 0, severityLabelText.Length, SpanTypes.ExclusiveExclusive);
            severityLabel.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, severityLabelText.Length, SpanTypes.ExclusiveExclusive);
            severityLabel.SetSpan(new RelativeSizeSpan(1.0f), 0, severityLabelText.Length, SpanTypes.ExclusiveExclusive);

            effectLabel.SetSpan(new ForegroundColorSpan(Color.Black), 0, effectLabelText.Length, SpanTypes.ExclusiveExclusive);
            effectLabel.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, effectLabelText.Length, SpanTypes.ExclusiveExclusive);
            effectLabel.SetSpan(new RelativeSizeSpan(1.0f), 0, effectLabelText.Length, SpanTypes.ExclusiveExclusive);

            managementLabel.SetSpan(new ForegroundColorSpan(Color.Black), 0, managementLabelText.Length, SpanTypes.ExclusiveExclusive);
            managementLabel.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, managementLabelText.Length, SpanTypes.ExclusiveExclusive);
            managementLabel.SetSpan(new RelativeSizeSpan(1.0f), 0, managementLabelText.Length, SpanTypes.ExclusiveExclusive);

            mechanismLabel.SetSpan(new ForegroundColorSpan(Color.Black), 0, mechanismLabelText.Length, SpanTypes.ExclusiveExclusive);
            mechanismLabel.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, mechanismLabelText.Length, SpanTypes.ExclusiveExclusive);
            mechanismLabel.SetSpan(new RelativeSizeSpan(1.0f), 0, mechanismLabelText.Length, SpanTypes.ExclusiveExclusive);
            
            txtSeverity = row.FindViewById<TextView>(Resource.Id.txtContSeverity);
            txtEffect = row.FindViewById<TextView>(Resource.Id.txtContEffect);
            txtManagemnt = row.FindViewById<TextView>(Resource.Id.txtContManagemnt);
            txtMechanism = row.FindViewById<TextView>(Resource.Id.txtContMechanism);
            // A recycled row still holds the previous interaction's text, so each field starts
            // empty. A label and its value are written only when the value is not null.
            txtSeverity.SetText(string.Empty, TextView.BufferType.Normal);
            txtEffect.SetText(string.Empty, TextView.BufferType.Normal);
            txtManagemnt.SetText(string.Empty, TextView.BufferType.Normal);
            txtMechanism.SetText(string.Empty, TextView.BufferType.Normal);
            // A null value leaves its field empty with no label. An empty string still shows the
            // label with nothing after it.
            if (severity != null)
            {

                txtSeverity.SetText(severityLabel, TextView.BufferType.Normal);
                txtSeverity.Append(severity);
            }
            if (effect != null)
            {
                txtEffect.SetText(effectLabel, TextView.BufferType.Normal);
                txtEffect.Append(effect);
            }
            if (management != null)
            {
                txtManagemnt.SetText(managementLabel, TextView.BufferType.Normal);
                txtManagemnt.Append(management);
            }
            if (mech != null)
            {
                txtMechanism.SetText(mechanismLabel, TextView.BufferType.Normal);
                txtMechanism.Append(mech);
            }
            // Detail text uses fontsiz unchanged, two sp smaller than the group headers.
            txtSeverity.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            txtEffect.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            txtManagemnt.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            txtMechanism.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
            // Read from Tag here, not taken from the field, so a recycled row binds its own holder
            // rather than the one created for the last inflated row.
            vh = (ViewHolder)row.Tag;
            vh.Bind(Context, groupPosition, references);
            return row;
        }


        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag. It holds the reference
        /// button and the reference text of one child row.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {

            /// <summary>
            /// Runs once per inflated row, so the click handler is attached only once even though
            /// Bind is called each time the row is reused.
            /// </summary>
            public void Initialize(View view)
            {
              
                   References = view.FindViewById<Button>(Resource.Id.btnReferences);
                   txtReference = view.FindViewById<TextView>(Resource.Id.txtReference);
                    References.SetTextSize(ComplexUnitType.Sp, MainActivity.fontsiz);
                    // The reference text starts hidden; the button reveals it.
                    txtReference.Visibility = ViewStates.Gone;
                    References.Click += Button_click;

            }

            TextView txtReference;
            Button References;

            /// <summary>
            /// Sets the reference text shown for the group at position and tags the button and text
            /// view with that position under their own Ids.
            /// </summary>
            public void Bind(Activity context, int position, string refrences)
            {
                
                // Both null and empty references fall back to a fixed message, so the toggled text
                // view never appears blank.
                if (refrences == null || refrences == string.Empty)
                {
                    refrences = "No reference is available";
                }
                References.SetTag(References.Id, position);
                SpannableString references = new SpannableString(refrences);
                references.SetSpan(new ForegroundColorSpan(Color.Black), 0, references.Length(), SpanTypes.ExclusiveExclusive);
                references.SetSpan(new StyleSpan(TypefaceStyle.Italic), 0, references.Length(), SpanTypes.ExclusiveExclusive);
                // References are drawn at half size in black italic, set apart from the detail
                // fields above.
                references.SetSpan(new RelativeSizeSpan(0.5f), 0, references.Length(), SpanTypes.ExclusiveExclusive);

                txtReference.SetText( references, TextView.BufferType.Normal);
                txtReference.SetTag(txtReference.Id, position);

            }
            /// <summary>
            /// Toggles only this row's reference text between Visible and Gone. A recycled row
            /// keeps whichever state it was last in, because Bind does not reset visibility.
            /// </summary>
            void Button_click(object sender, EventArgs e)
            {

                if (txtReference.Visibility == ViewStates.Visible)
                    txtReference.Visibility = ViewStates.Gone;
                else
                    txtReference.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Hides the soft keyboard for whichever view has focus in the activity's window; when
        /// nothing has focus it does nothing.
        /// </summary>
        public void hideKeyboard(Activity activity)
        {
            View view = activity.Window.CurrentFocus;
            if (view != null)
            {
                InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Every interaction has exactly one child, the detail row built by GetChildView.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        /// <summary>
        /// Read fresh on every call, so the group count always matches the current filtered list.
        /// </summary>
        public override int GroupCount
        {
            get
            {
                      return InteractionViewModel.FilteredInteractions.Count;  // returns the number of interactions
            }
        }

        /// <summary>
        /// Copies the five text fields of the interaction at groupPosition; any of them may be
        /// null, and GetChildView and ViewHolder.Bind handle that case.
        /// </summary>
        private void GetChildViewHelper(int groupPosition, int childPosition, out string severity, out string effect, out string management, out string mechanism, out string references)
        {
            severity =  InteractionViewModel.FilteredInteractions[groupPosition].Severity;
            effect = InteractionViewModel.FilteredInteractions[groupPosition].Effects;
            management = InteractionViewModel.FilteredInteractions[groupPosition].Management;
            mechanism = InteractionViewModel.FilteredInteractions[groupPosition].Mechanism;
            references =  InteractionViewModel.FilteredInteractions[groupPosition].BookReference;
           
        }

        /// <summary>
        /// No child object is returned; GetChildView reads its data directly from
        /// FilteredInteractions.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <summary>
        /// With one child per group this always returns 0.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// The int position is converted to a Java object and returned in place of a data item.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return groupPosition;
        }

        public override long GetGroupId(int groupPosition)
        {
            // Ids are the interactions' own ids, so they stay with an interaction when the filter
            // changes FilteredInteractions.
            return InteractionViewModel.FilteredInteractions[groupPosition].InteractionId;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Tells the list that GetGroupId identifies the same interaction across data changes,
        /// which holds only while InteractionId values are distinct.
        /// </summary>
        public override bool HasStableIds
        {
            get { return true; }
        }
    }
}
