/*
 * Lists subsets in a single-label row layout and marks the row whose subset id equals
 * Database.DataSubsetId as selected. Count, item lookup and row views all read the list given to
 * the constructor, and each row's position serves as its item id.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.Droid
{
    public class PopUpCountriesAdapter : BaseAdapter<DataSubsetViewModel_Droid>
    {
        private List<DataSubsetViewModel_Droid> _items;
        private readonly Activity _context;
        public PopUpCountriesAdapter(Activity _activity, List<DataSubsetViewModel_Droid> list)
        {
            _items = list;
            _context = _activity;
        }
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
                DataSubsetViewModel_Droid item = _items[position];
                TextView txtName = view.FindViewById<TextView>(Resource.Id.lblListItem);

                txtName.SetText(item.DataSubsetName, TextView.BufferType.Normal);

                // Selection is switched off first, so a recycled row that was selected does not
                // stay selected for another item.
                txtName.Selected = false;
                view.Selected = false;
                // The shared database value is read again each time a row is drawn, so after it
                // changes, the selected mark moves once the list redraws its rows.
                if (item.DataSubsetId == Database.DataSubsetId)
                {
                    txtName.Selected = true;
                    view.Selected = true;
                }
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

        public override DataSubsetViewModel_Droid this[int position]
        {
            get { return _items[position]; }
        }

    }
}
