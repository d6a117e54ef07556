/*
 * Renders the drugs of one chosen category as list rows, reading each row by position from the
 * list passed to the constructor. GetView writes the brand name and then, depending on the
 * category's type, appends the maker, sized from the app-wide font setting.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Brand list for a selected category. The maker is appended only when the category is not a
    /// manufacturer, since its brands all share that maker.
    /// </summary>
    public class CompanyBrandsAdapter : BaseAdapter<DrugViewModel>
    {
        List<DrugViewModel> _orignaldata;
        
        List<DrugViewModel> _items;
        readonly Android.App.Activity _context;
        CategoryViewModel _currentitem;

        public CompanyBrandsAdapter(Android.App.Activity _activity, List<DrugViewModel> list, CategoryViewModel currentItemSelected)
        {
            // The list is held by reference rather than copied, so callers' changes show after
            // NotifyDataSetChanged.
            _items = list;
            _context = _activity;
            _currentitem = currentItemSelected;
        }

        /// <summary>
        /// Ids are just positions, so they shift whenever the underlying list is reordered or
        /// changes length.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                // A recycled row is reused as is; SetText below replaces its whole text, so a
                // maker appended on an earlier bind does not pile up.
                view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.BrandCompansyAndBrand_list_item, null);
                DrugViewModel item = _items[position];
                TextView textView = view.FindViewById<TextView>(Resource.Id.ListItem);
                string brand = item.ExtractBrandName();
                textView.SetText(item.ExtractBrandName(), TextView.BufferType.Normal);
                // Unlike the chosen-drugs rows, the full app font size is used here, with no 2sp
                // reduction.
                textView.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz);

                 // _currentitem is read for every row, so the constructor must be given a non-null
                 // category.
                 if (_currentitem.Type != CategoryType.Company)
                {
                    SpannableString companyname = new SpannableString(item.CompanyName);
                    companyname.SetSpan(new ForegroundColorSpan(Color.Black), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                    companyname.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                    // The maker is drawn at 0.8 of the row's text size, e.g. 16sp text gives a
                    // 12.8sp maker.
                    companyname.SetSpan(new RelativeSizeSpan(0.8f), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                    textView.Append(" ");
                    textView.Append(companyname);
                }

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
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }
    }
}
