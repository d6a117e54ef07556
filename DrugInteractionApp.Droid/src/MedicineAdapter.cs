/*
 * Binds a list of DrugViewModel items to rows of search_by_item_layout. Each row shows the brand
 * name from ExtractBrandName followed by the company name in smaller black bold italic. The items
 * are copied into a list when the adapter is built, and Count and the indexer read that list.
 * Medicine is a plain holder for a name and an id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid
{
    public class Medicine
    {
        public Medicine()
        {
        }
        public string Name { get; set; }
        public int id { get; set; }
    }
    public class MedicineAdapter : BaseAdapter<DrugViewModel>
    {
        public List<DrugViewModel> _items;
        readonly Android.App.Activity _context;

        public MedicineAdapter(Android.App.Activity _activity, IEnumerable<DrugViewModel> medicine)
        {
            // ToList makes a new list, so later changes to the passed sequence do not show up
            // here, though the drug objects themselves are shared.
            _items = medicine.ToList();
            _context = _activity;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            DrugViewModel medicine = _items[position];
            try
            {
                // A recycled row is reused; the layout is inflated only when none is given.
                view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.search_by_item_layout,
                                                                          null);
                TextView contentText = view.FindViewById<TextView>(Resource.Id.ListItem);
                string drugname = medicine.ExtractBrandName();
                // The maker styling starts just past the space. For example, with brand "Abc"
                // (length 3) and maker "Xy", the text is "Abc Xy" and the span covers 4 to 6. With
                // no maker, the index is 3 and the span is empty, so no brand character is styled.
                int brandLength = drugname.Length;
                int index = string.IsNullOrEmpty(medicine.CompanyName) ? brandLength : brandLength + 1;
                int CompanyNamelength = !string.IsNullOrEmpty(medicine.CompanyName) ? medicine.CompanyName.Length : 0;
                // The tag keeps only the brand length, taken before the company is appended.
                contentText.SetTag(contentText.Id, drugname.Length);
                drugname = string.Format("{0}{1}", drugname, string.IsNullOrEmpty(medicine.CompanyName) ? "" : " " + medicine.CompanyName);

                SpannableString styledtext = new SpannableString(drugname);
                styledtext.SetSpan(new ForegroundColorSpan(Color.Black), index, drugname.Length, SpanTypes.ExclusiveExclusive);
                styledtext.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), index, drugname.Length, SpanTypes.ExclusiveExclusive);
                styledtext.SetSpan(new RelativeSizeSpan(0.8f), index, drugname.Length, SpanTypes.ExclusiveExclusive);
                contentText.SetText(styledtext, TextView.BufferType.Normal);
                // Unlike the rows in ValsavoSearchAdapter and ExpandableDataAdapterTab, this uses
                // MainActivity.fontsiz without the two sp reduction.
                contentText.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz);

            }
            catch (System.Exception e)
            {
                throw e;
            }
            return view;
        }
        public override int Count
        {
            get { return _items.Count; }
        }
        public override DrugViewModel this[int position]
        {
            get { return _items[position]; }
        }
        /// <summary>
        /// Only forwards to the base, which tells attached views to refresh.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }
    }
}
