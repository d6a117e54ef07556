using System;
using System.Linq;
using Android.Widget;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// SearchAdapter's filter: names that start with the typed text come first, then names that hold it; symbols
    /// and case are ignored as in Search. An empty text matches every name.
    /// </summary>
    public class SearchFilter : Filter
    {
        private SearchAdapter _adapter;

        public SearchFilter(SearchAdapter adapter)
        {
            _adapter = adapter;
        }

        protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
        {
            string keyword = Search.RemoveSymbols(Convert.ToString(constraint) ?? "");
            string[] items = _adapter.OriginalItems;
            string[] matches = items;
            if (keyword != "")
            {
                matches = items.Where(x => Search.RemoveSymbols(x).StartsWith(keyword))
                    .Concat(items.Where(x => Search.RemoveSymbols(x).Contains(keyword)))
                    .Distinct().ToArray();
            }
            FilterResults results = new FilterResults();
            results.Values = matches;
            results.Count = matches.Length;
            return results;
        }

        protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
        {
            _adapter.Matches = (string[])results.Values;
            _adapter.NotifyDataSetChanged();
        }
    }
}
