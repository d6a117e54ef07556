/*
 * Filters the search adapter's "brand||company" strings against typed text and hands the matches
 * to ValsavoSearchAdapter. Android runs PerformFiltering off the UI thread and PublishResults on
 * it. Both the keyword and each item are normalized with Search.RemoveSymbols. Prefix matches come
 * first, and substring matches are added only when there are few prefix matches. The adapter's
 * Filter property creates this object and sets OriginalData and SAdapter, which must be set before
 * any filtering happens.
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

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Filter for ValsavoSearchAdapter that uses the same symbol-stripping rules as Search.
    /// </summary>
    public class ArrayFilterrr : Filter
    {
        /// <summary>
        /// Holds the item array given at creation. PublishResults replaces the adapter's array but
        /// not this one, so every filter pass searches the full set.
        /// </summary>
        string[] originalData;
        ValsavoSearchAdapter adapter;
        string[] lastMatchedItems;
        string lastKeyword = "";
        public string[] OriginalData
        {
            get { return originalData; }
            set { originalData = value; }
        }
        public ValsavoSearchAdapter SAdapter
        {
            get { return adapter; }
            set { adapter = value; }
        }

        protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
        {
            

            string keyword = Convert.ToString(constraint);
            if (!string.IsNullOrEmpty(keyword))
            {
                keyword = Search.RemoveSymbols(keyword).ToLower();
            }

            FilterResults results = new FilterResults();
            try
            {
                // A constraint made only of symbols, such as "--", strips to empty and falls
                // through. Results are then left with Count 0, so PublishResults only invalidates
                // the list.
                if (!string.IsNullOrEmpty(keyword) || constraint == null || constraint.Length() == 0)
                {
                    if (constraint == null || constraint.Length() == 0)
                    {
                        results.Values = OriginalData;
                        results.Count = OriginalData.Length;
                    }

                    else
                    {
                        string[] Matched = new string[OriginalData.Length];
                            Log.Info("CynoTo", "Original Data Count : " + OriginalData.Length);
                            // The '|' characters are stripped too, so "Abc||Xy" is compared as
                            // "abcxy" and a keyword can match across the brand and the company.
                            string[] startsWith = OriginalData.Where(x => Search.RemoveSymbols(x.ToLower()).StartsWith(keyword)).ToArray();
                            string[] contains = new string[0];
                            // With fewer than 50 prefix hits, a substring pass also runs. Its hits
                            // include the prefix hits again, and Distinct keeps the first copy. So
                            // for keyword "ab", a prefix hit stays ahead of a name like "Xab".
                            if (startsWith.Length < 50)
                            {
                                contains = OriginalData.Where(x => Search.RemoveSymbols(x.ToLower()).Contains(keyword)).ToArray();
                            }

                            Matched = startsWith.Concat(contains).Distinct().ToArray();
                            results.Values = Matched;
                            results.Count = Matched.Length;
                            lastKeyword = keyword;
                            lastMatchedItems = Matched;
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
            return results;
        }



        protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
        {
            // An empty result leaves OriginalItems unchanged and only invalidates the list.
            if (results.Count == 0)
            {
                SAdapter.NotifyDataSetInvalidated();
            }
            else
            {
                SAdapter.OriginalItems = (string[])results.Values;
                SAdapter.NotifyDataSetChanged();
            }
        }




    }
}
