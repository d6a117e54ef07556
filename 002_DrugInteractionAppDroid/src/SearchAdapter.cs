using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// The drop-down of the interaction checker's search bar, over names of the form "brand||company". Each
    /// search runs over all of OriginalItems; the rows are its matches.
    /// </summary>
    public class SearchAdapter : BaseAdapter, IFilterable
    {
        private Context _context;
        private string[] _originalItems = new string[0];
        private SearchFilter _filter;

        public SearchAdapter(Context context)
        {
            _context = context;
        }

        public string[] OriginalItems
        {
            get { return _originalItems; }
            set
            {
                _originalItems = value ?? new string[0];
                Matches = _originalItems;
            }
        }

        internal string[] Matches { get; set; } = new string[0];

        public override int Count
        {
            get { return Matches.Length; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return Matches[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = View.Inflate(_context, Resource.Layout.search_by_item_layout, null);
            TextView text = view.FindViewById<TextView>(Resource.Id.ListItem);
            string[] parts = Matches[position].Split(new[] { "||" }, StringSplitOptions.None);
            text.SetText(parts[0], TextView.BufferType.Normal);
            if (parts.Length > 1 && parts[1].Trim() != "")
            {
                SpannableString company = new SpannableString(parts[1].Trim());
                company.SetSpan(new ForegroundColorSpan(Color.Black), 0, company.Length(), SpanTypes.ExclusiveExclusive);
                company.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, company.Length(), SpanTypes.ExclusiveExclusive);
                company.SetSpan(new RelativeSizeSpan(0.8f), 0, company.Length(), SpanTypes.ExclusiveExclusive);
                text.Append(" ");
                text.Append(company);
            }
            text.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.fontsiz - 2);
            return view;
        }

        public Filter Filter
        {
            get
            {
                if (_filter == null)
                {
                    _filter = new SearchFilter(this);
                }
                return _filter;
            }
        }
    }
}
