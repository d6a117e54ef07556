/*
 * Turns a list of menu title strings into rows for an Android list view. GetView resets a new or
 * recycled row, then picks one style by testing in order: the first position, the subscription
 * title, update-status text, the last position, and otherwise plain text. The last row reads
 * MainActivity._drawer's height and the bottom of the row above it to size itself, so its layout
 * depends on that row already being a child of the parent. Count and the indexer read the same
 * list that GetView uses.
 */
using System;
using System.Collections.Generic;

using Android.Views;
using Android.Widget;
using Android.App;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;

using static Android.Views.View;
using static Android.Text.SpannableStringInternal;
using AlertDialog = Android.App.AlertDialog;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Fills the side menu. The row layout is chosen from the position and the title text.
    /// </summary>
    public class DrawerAdapter : BaseAdapter<string>
    {

        /// <summary>
        /// Menu titles; within this class only SubscriptionTitle is matched, by substring, in
        /// GetView.
        /// </summary>
        internal const string ExitTitle = "Exit";
        internal const string UpdateTitle = "Update";
        internal const string HelpTitle = "Help & Usage";
        internal const string FontSizeTitle = "Font Size";
        internal const string ChangeNumberTitle = "Change Cell Number";
        internal const string DataSetTitle = "Select Country";
        internal const string ResetTitle = "Reset Application";
        internal const string SubscriptionTitle = "Subscribe to Data";
        internal static string UpgradeTag = "UpGrAdE";

        /// <summary>
        /// The caller's list is held by reference, so Count, the indexer and GetView all see later
        /// changes made to it.
        /// </summary>
        private List<string> _items;
        readonly Activity _context;
        public DrawerAdapter(Activity _activity,  List<string> list)
        {
            _items = list;
            _context = _activity;
        }
        /// <summary>
        /// The position serves as the row id, so ids are not stable when the list order changes.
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
                // Recycled rows are reused, which is why the logo and title are hidden and the
                // last row's stretching is undone first on every call.
                view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.row_drawer_item, null);

                string title = _items[position];

                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txt_smt);
                ImageView ivLogo = view.FindViewById<ImageView>(Resource.Id.iv_logo);
                TextView txt_dataSet = view.FindViewById<TextView>(Resource.Id.tv_dataset);

                ivLogo.Visibility = ViewStates.Gone;
                txtTitle.Visibility = ViewStates.Gone;
                view.SetPadding(0, 0, 0, 0);
                view.SetMinimumHeight(0);

                // Row 0 is always the logo header, whatever its title.
                if (position == 0)
                {

                    ivLogo.Visibility = ViewStates.Visible;
                    ivLogo.SetImageResource(Resource.Drawable.logo);
                    txtTitle.Invalidate();

                    txt_dataSet.Visibility = ViewStates.Gone;
                }

                else if (title.Contains(SubscriptionTitle))
                {
                    txtTitle.Visibility = ViewStates.Visible;
                    txtTitle.SetText(title, TextView.BufferType.Spannable);

                    txt_dataSet.Visibility = ViewStates.Gone;

                    // Only on free data is a second, red, bold, half-size line appended after the
                    // title.
                    if (AppProfileViewModel.IsFreeData())
                    {
                        SpannableString spannableString = new SpannableString("\n" + AppProfileViewModel.GetFreeDataMessage());
                        spannableString.SetSpan(new ForegroundColorSpan(Color.Red) , 0, spannableString.Length(), SpanTypes.ExclusiveExclusive);
                        spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, spannableString.Length(), SpanTypes.ExclusiveExclusive);
                        spannableString.SetSpan(new RelativeSizeSpan(0.5F), 0, spannableString.Length(), SpanTypes.ExclusiveExclusive);
                        txtTitle.Append(spannableString);
                    }
                }
                else if (title.Contains("Last") || title.Contains("Pending"))
                {
                    txtTitle.Visibility = ViewStates.Visible;
                    txtTitle.SetText("Update ", TextView.BufferType.Normal);

                    txt_dataSet.Visibility = ViewStates.Gone;
                    SpannableString spannableString = new SpannableString(title);
                    // Pending status shows in red, and any other status in gray, both bold at 0.7
                    // size after the fixed "Update " prefix.
                    ForegroundColorSpan foreground = title.Contains("Pending") ? new ForegroundColorSpan(Color.Red) : new ForegroundColorSpan(Color.Gray);
                    spannableString.SetSpan(foreground, 0, spannableString.Length(), SpanTypes.ExclusiveExclusive);
                    spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, spannableString.Length(), SpanTypes.ExclusiveExclusive);
                    spannableString.SetSpan(new RelativeSizeSpan(0.7F), 0, spannableString.Length(), SpanTypes.ExclusiveExclusive);
                    txtTitle.Append(spannableString);
                }
                else if (position == _items.Count - 1)
                {
                    // The dataset text view shows the title here, and the title view stays hidden
                    // from the reset above.
                    txt_dataSet.Visibility = ViewStates.Visible;
                    // Splitting on line breaks and ": " turns a title like "A: B" into ["A", "B"];
                    // the odd-indexed words, here "B", are the values that get bolded.
                    string[] seperators = { Environment.NewLine, ": " };
                    string[] words = title.Split(seperators, StringSplitOptions.RemoveEmptyEntries);

                    SpannableString spannableString = new SpannableString(title);

                    int start = 0;
                    for (int i = 0; i < words.Length; i++)
                    {
                        // Each word is looked for after the previous one, so each value is bolded
                        // where it stands in the title.
                        start = title.IndexOf(words[i], start);
                        if(i%2 != 0)
                        {
                            spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, start+words[i].Length, SpanTypes.ExclusiveExclusive);
                        }
                        start += words[i].Length;
                    }

                    txt_dataSet.SetText(spannableString, TextView.BufferType.Normal);
                    // The last row is stretched to fill the drawer below the previous row, with
                    // its text placed near the middle. For example, drawer 1200 minus bottom 800
                    // is 400, and with line height 40 the top padding is 160. If the previous row
                    // is not laid out yet, the row keeps its default size.
                    View previousTextView = parent.GetChildAt(position - 1);
                    if (previousTextView != null)
                    {
                        int availableHeightForLastRow = MainActivity._drawer.Height - previousTextView.Bottom;
                        // Half of the free height minus one line height of the hidden title view
                        // sets where the text sits.
                        int topPadding = (int)((availableHeightForLastRow) * 0.5 - (txtTitle.LineHeight));
                        txtTitle.SetPadding(0, 0, 0, 0);
                        view.SetPadding(0, topPadding, 0, 0);
                        // The minimum height lets the row fill the free space even when its text
                        // is shorter.
                        view.SetMinimumHeight(availableHeightForLastRow);
                    }
                }

                else if (position != 2 || position != _items.Count - 1)
                {
                    txtTitle.Visibility = ViewStates.Visible;
                    txtTitle.SetText(title, TextView.BufferType.Normal);

                    txt_dataSet.Visibility = ViewStates.Gone;
                }

                return view;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so the caller sees the original error and
                // stack.
                throw;
            }
        }
        public override int Count
        {
            get
            {
                return _items.Count;
            }
        }
        public override string this[int position]
        {
            get { return _items[position]; }
        }
    }
}
