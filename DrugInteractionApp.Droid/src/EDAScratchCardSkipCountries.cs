/*
 * Shows datasets as an expandable list for picking a country: each group row is a dataset, and its
 * children are that dataset's subsets. Group and child rows share one row layout. A group with
 * subsets shows an up or down arrow, while one with a null subset list swaps that arrow for a
 * placeholder image and has no children. Both kinds of row tag their label with their position, so
 * click code can tell where a tap landed.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.DAL;
using System;
using System.Collections.Generic;

namespace DrugInteractionApp.Droid
{
    public class EDAScratchCardSkipCountries : BaseExpandableListAdapter
    {
        /// <summary>
        /// Supplies the layout inflater used for every group and child row.
        /// </summary>
        Activity Context;
        List<DatasetViewModel> listOfCountries;
        public TextView txtHeaderView;
        ImageView DdArrow;
        ImageView DdumyArrow;
        public EDAScratchCardSkipCountries(Activity newContext,List<DatasetViewModel> listOfDataSet)
        {

            this.Context = newContext;
            this.listOfCountries = listOfDataSet;
        }
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                if (view == null)
                {
                    view = Context.LayoutInflater.Inflate(Resource.Layout.groupListItem, null);
                }
                // These fields keep the last group row drawn; its arrow points down while the
                // group is expanded.
                txtHeaderView = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                DdArrow = view.FindViewById<ImageView>(Resource.Id.ddIndicator);
                DdumyArrow = view.FindViewById<ImageView>(Resource.Id.ddIndicatorDummy);
                txtHeaderView.Text = listOfCountries[groupPosition].DatasetName;
                txtHeaderView.SetBackgroundResource(Resource.Drawable.grey_rectangle_bg);
                DdArrow.SetImageResource(isExpanded ? Resource.Drawable.ddarrow_down : Resource.Drawable.ddarrow_up);
                DdArrow.Visibility = ViewStates.Visible;
                DdumyArrow.Visibility = ViewStates.Gone;

                // Only a null subset list counts as having nothing to expand; an empty list keeps
                // the arrow visible but reports zero children.
                if (listOfCountries[groupPosition].DataSubsets == null)
                {
                    DdArrow.Visibility = ViewStates.Gone;
                    DdumyArrow.Visibility = ViewStates.Visible;
                    // The tag key is the label's own view id, and the value is the plain group
                    // position, so group 3 is tagged 3.
                    txtHeaderView.SetTag(txtHeaderView.Id, groupPosition);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return view;
        }
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.groupListItem, null);
            }
            string Value = "";
            GetChildViewHelper(groupPosition, childPosition, out Value);

            ImageView DdArrow = view.FindViewById<ImageView>(Resource.Id.ddIndicator);
            ImageView DdumyArrow = view.FindViewById<ImageView>(Resource.Id.ddIndicatorDummy);

            TextView txtHeaderView = view.FindViewById<TextView>(Resource.Id.lblListHeader);
            txtHeaderView.Text = Value;
            // Invisible, unlike Gone, still takes up the arrow's space in the row.
            DdArrow.Visibility = ViewStates.Invisible;
            DdumyArrow.Visibility = ViewStates.Gone;
            // For group 2, child 5 the tag is "2||5".
            string TagValue = groupPosition.ToString() + "||" + childPosition.ToString();
            txtHeaderView.SetTag(txtHeaderView.Id, TagValue);
            return view;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Groups with a null subset list report no children, so the list never asks
            // GetChildView for them, and GetChildViewHelper never indexes a null list.
            if (listOfCountries[groupPosition].DataSubsets == null)
            {
                return 0;
            }
            return listOfCountries[groupPosition].DataSubsets.Count;
        }
        public override int GroupCount
        {
            get { return listOfCountries.Count; }
        }
        private void GetChildViewHelper(int groupPosition, int childPosition, out string Value)
        {
            // Reads the name straight from the data list; childPosition must be below that group's
            // subset count.
            Value = listOfCountries[groupPosition].DataSubsets[childPosition].DatasetName;
        }
        /// <summary>
        /// No data object is handed out for children or groups; the row views read the list
        /// directly by position.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // Ids are the positions themselves; child ids are counted within their own group.
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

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
