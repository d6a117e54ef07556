/*
 * Adapts a list of strings to a picker, showing each string in the lblListItem text of the
 * CustomSpinner row layout.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// The rows of the profession and specialization pickers: one text each.
    /// </summary>
    public class ProfessionAdapter : BaseAdapter<string>
    {
        private Activity _context;
        private List<string> _items;

        public ProfessionAdapter(Activity context, List<string> items)
        {
            _context = context;
            _items = items;
        }

        public override string this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override long GetItemId(int position)
        {
            // An item's id is its position, since the list has no other key.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused with only its text replaced. A new row is inflated without
            // a parent.
            View view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.CustomSpinner, null);
            view.FindViewById<TextView>(Resource.Id.lblListItem).Text = _items[position];
            return view;
        }
    }
}
