/*
 * Shows search results held as strings in "brand||company" form. Each row shows the brand followed
 * by the company in smaller black bold italic. The adapter is its own IFilterable source: the
 * first Filter request creates an ArrayFilterrr holding the current OriginalItems. That filter
 * later replaces OriginalItems with its matches and notifies this adapter. OriginalItems must
 * therefore be set before Count or Filter is used.
 */
using System;
using System.Linq;
using DrugInteractionApp.ViewModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text.Style;

namespace DrugInteractionApp.Droid
{
    public class ValsavoSearchAdapter : BaseAdapter, IFilterable
    {
        string[] items;
        ArrayFilterrr filterr;
        Context context;
        public string[] OriginalItems
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }
        StyleSpan BoldItalicStyle = new StyleSpan(Android.Graphics.TypefaceStyle.BoldItalic);
        /// <summary>
        /// GetColorSpanForType indexes this array by type id: 0 and 1 pick the first two spans, and
        /// any other value picks black. The same span objects are shared by every string they
        /// style.
        /// </summary>
        ForegroundColorSpan[] colorSpan = { new ForegroundColorSpan(Color.ParseColor("#ff0066")), new ForegroundColorSpan(Color.Purple), new ForegroundColorSpan(Color.Black) };


        string[] separator = { "||" };
        public ValsavoSearchAdapter(Context context)
        {
            this.context = context;
        }
        public override int Count
        {
            get { return items.Length; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }



        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call, even when convertView could be reused.
            convertView = View.Inflate(context, Resource.Layout.search_by_item_layout, null);
            try
            {
                // "Abc||Xy Ltd" splits into brand "Abc" and company "Xy Ltd". A string with no
                // separator leaves the company empty, so only the brand is shown.
                string[] strsplit = items[position].Split(new[] { "||", "\n" }, StringSplitOptions.None);
                TextView contentText = convertView.FindViewById<TextView>(Resource.Id.ListItem);
                string brand = strsplit[0];
                brand = brand.Replace("||", " ");
                string company = "";
                if (strsplit.Length > 1)
                {
                    company = strsplit[1].Trim();
                }

                contentText.SetText(brand, TextView.BufferType.Normal);
                if (company != null && company != string.Empty)
                {
                    SpannableString companyname = new SpannableString(company);
                    companyname.SetSpan(new ForegroundColorSpan(Color.Black), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                    companyname.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                    companyname.SetSpan(new RelativeSizeSpan(0.8f), 0, companyname.Length(), SpanTypes.ExclusiveExclusive);
                    contentText.Append(" ");
                    contentText.Append(companyname);
                }
                else
                {
                    company = "";
                }
                var fontsiz = MainActivity.fontsiz - 2;
                contentText.SetTextSize(Android.Util.ComplexUnitType.Sp, fontsiz);
            }
            catch (Exception e)
            {
            }
            // If binding throws, the exception is dropped and the row is returned as filled so
            // far.
            return convertView;
        }
        public Filter Filter
        {
            get
            {
                // The filter is created only once. If OriginalItems is later assigned a new array
                // from outside, the filter keeps searching the array it was given.
                if (filterr == null)
                {
                    filterr = new ArrayFilterrr();
                    filterr.OriginalData = this.OriginalItems;
                    filterr.SAdapter = this;
                }
                return filterr;
            }
        }

        private SpannableString GetStyledString(string text, int typeId)
        {
            string strBrand, strCompany;
            // Empty pieces are discarded, so "Abc||" gives text "Abc" and "Abc||Xy" gives "Abc
            // Xy".
            string[] strlist = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            strBrand = strlist[0];
            strCompany = strlist.Length > 1 ? strlist[1] : null;
            text = strCompany == null ? strBrand : strBrand + " " + strCompany;
            SpannableString styledtext = new SpannableString(text);
            styledtext.SetSpan(GetColorSpanForType(typeId), 0, text.Length - 1, SpanTypes.ExclusiveExclusive);
            // Only Brand-type entries that have a company get the bold italic span, which starts
            // where the company text first appears.
            if (typeId == (int)CategoryType.Brand && strCompany != null)
            {
                styledtext.SetSpan(BoldItalicStyle, text.IndexOf(strCompany), text.Length - 1, SpanTypes.ExclusiveExclusive);
            }
            return styledtext;
        }

        private ForegroundColorSpan GetColorSpanForType(int typeId)
        {
            return colorSpan[typeId == 0 || typeId == 1 ? typeId : 2];
        }
    }
}
