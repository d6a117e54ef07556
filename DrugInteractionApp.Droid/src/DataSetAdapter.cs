/*
 * Feeds a list of datasets to an Android list or spinner, one row per entry, each showing the
 * dataset name in a single-label row layout. Row count, item lookup and row views all read the
 * list passed to the constructor. That list is held by reference, not copied, so changes to it
 * appear only after the view is told to refresh.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace DrugInteractionApp.Droid
{
    public class DataSetAdapter : BaseAdapter<DatasetViewModel>
    {
        private List<DatasetViewModel> _items;
        private readonly Activity _context;
        public DataSetAdapter(Activity _activity, List<DatasetViewModel> list)
        {
            _items = list;
            _context = _activity;
        }
        /// <summary>
        /// The row position doubles as the item id, so ids follow positions, not datasets.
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
                view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.CustomSpinner, null);
                DatasetViewModel item = _items[position];
                TextView txtName = view.FindViewById<TextView>(Resource.Id.lblListItem);

                txtName.SetText(item.DatasetName, TextView.BufferType.Normal);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return view;
        }
        public override int Count
        {
            get { return _items.Count; }
        }

        public override DatasetViewModel this[int position]
        {
            get { return _items[position]; }
        }

    }
}
