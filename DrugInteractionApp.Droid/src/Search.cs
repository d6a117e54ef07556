/*
 * Searches the static AllDrugs collection by keyword. The keyword and the drug names are both
 * lowercased and reduced by RemoveSymbols to ASCII digits and lowercase letters. Names starting
 * with the keyword come first, and names that merely contain it are added when there are fewer
 * prefix hits than MinExactResults. Get keeps the last keyword and its results in static fields,
 * so a repeated or lengthened keyword can skip a full pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrugInteractionApp.ViewModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.ObjectModel;

namespace DrugInteractionApp.Droid
{
    public class Search
    {
        /// <summary>
        /// When the previous search returned this many hits or fewer, a longer keyword is answered
        /// by narrowing those hits. The default is 1.
        /// </summary>
        private static int _maxResults = 1;
        /// <summary>
        /// GoSearch runs the substring pass only when it finds fewer prefix hits than this. The
        /// default is 20.
        /// </summary>
        private static int _minExactResults = 20;
        private static string _lastKeyword = "";
        private static int _lastNumOfResults = 0;
        private static List<DrugViewModel> _lastMatched = null;
        private static ObservableCollection<DrugViewModel> _lastResult = null;

        public static IEnumerable<DrugViewModel> AllDrugs { get; set; }

        public static int MaxResults
        {
            get => _maxResults;
            set => _maxResults = value;
        }

        public static int MinExactResults
        {
            get => _minExactResults;
            set => _minExactResults = value;
        }
        public static ObservableCollection<DrugViewModel> Get(string keyword)
        {
            // A null keyword throws here. An all-symbol keyword such as " - " becomes empty and
            // returns every drug.
            keyword = keyword.Trim().ToLower();
            keyword = RemoveSymbols(keyword);
            if (keyword != null && keyword!="")
            {
                // Returns the cached collection instance itself, not a copy.
                if (keyword == _lastKeyword)
                {
                    return _lastResult;
                }
                else if (_lastKeyword != "" && _lastNumOfResults <= MaxResults && keyword.StartsWith(_lastKeyword))
                {
                    // Reached when the last search gave at most MaxResults hits and the new
                    // keyword extends the old one, such as "asp" with one hit followed by "aspi".
                    // That search also ran the substring pass, so every hit for "aspi" is already
                    // among its results, and filtering them is enough. The cache is not updated on
                    // this path.
                    return new ObservableCollection<DrugViewModel>(_lastMatched.Where(name => RemoveSymbols(name.DrugName.ToLower()).Contains(keyword)));
                }

                List<DrugViewModel> results = GoSearch(keyword);
                _lastNumOfResults = results.Count;
                _lastKeyword = keyword;
                _lastMatched = results;
                _lastResult = new ObservableCollection<DrugViewModel>(results);
                return _lastResult;
            }

            // ObservableCollection's constructor throws if AllDrugs is still null.
            return new ObservableCollection<DrugViewModel>(AllDrugs);

        }
        private static List<DrugViewModel> GoSearch(string keyword)
        {
            List<DrugViewModel> matched = new List<DrugViewModel>();
            if (AllDrugs != null && AllDrugs.Count() > 0)
            {
                 keyword = keyword.Trim().ToLower();
                    if (keyword != null && keyword!="")
                {
                    var startsWith = StartsWith(keyword);
                    if (startsWith != null)
                    {
                        matched = matched.Union(startsWith).ToList();
                    }
                    // With 5 prefix hits (below 20) the substring pass runs; with 25, only the
                    // prefix hits are returned.
                    if (matched.Count < MinExactResults)
                    {
                        var contains = ContainsThis(keyword);
                        if (contains != null)
                        {
                            // Union keeps order and drops duplicates, so the prefix hits found
                            // again by the substring pass stay in front and appear once.
                            matched = matched.Union(contains).ToList();
                            if ((matched.Count < MinExactResults))
                            {
                                return matched;
                            }
                            return matched;
                        }
                        return matched;
                    }
                    return matched;
                }
            }
            else
            {
                matched = new List<DrugViewModel>();
            }
            return matched;
        }
        private static List<DrugViewModel> StartsWith(string keyword)
        {
            return AllDrugs.Where(name => RemoveSymbols(name.DrugName.ToLower()).StartsWith(keyword)).ToList();
        }

        private static List<DrugViewModel> ContainsThis(string keyword)
        {

            return AllDrugs.Where(name => RemoveSymbols(name.DrugName.ToLower()).Contains(keyword)).ToList();
        }

        /// <summary>
        /// Builds every spelling that replaces one character with a digit or lowercase letter, adds
        /// Add1's insertions, then sorts and removes duplicates. Jumping from 58 to 97 skips the
        /// codes between '9' and 'a', giving 36 candidates per position, so "ab" yields 72
        /// replacements.
        /// </summary>
        private static List<string> Edit1(string keyword)
        {
            List<string> src = new List<string>();
            keyword = keyword.ToLower();
            for (int i = 0; i < keyword.Length; i++)
            {
                for (int c = 48; c <= 122; c++)
                {
                    if (c == 58)
                    {
                        c = 97;
                    }
                    StringBuilder strb = new StringBuilder(keyword);
                    strb[i] = (char)c;
                    src.Add(strb.ToString());
                }
            }

            src = src.Concat(Add1(keyword)).OrderBy(x => x).Distinct().ToList();
            return src;
        }

        private static List<string> Add1(string keyword)
        {
            List<string> src = new List<string>();
            // Inserts each of the 36 characters at positions 0 through Length-2, never right
            // before the last character or at the end. For "ab", only position 0 is used.
            for (int i = 0; i < keyword.Length - 1; i++)
            {
                for (int c = 48; c <= 122; c++)
                {
                    if (c == 58)
                    {
                        c = 97;
                    }
                    StringBuilder strb = new StringBuilder(keyword);
                    string ch = Convert.ToString((char)c);
                    strb.Insert(i, (char)c);
                    src.Add(strb.ToString());
                }
            }
            return src;
        }
        public static string RemoveSymbols(string keyword)
        {
            keyword = keyword.ToLower();
            StringBuilder strb = new StringBuilder(keyword);
            for (int i = 0; i < strb.Length; i++)
            {
                if (isValidChar(strb[i]) == false)
                {
                    strb.Remove(i, 1);
                    // Setting i to -1 restarts the scan at 0 after each removal, so "Co-Q10 "
                    // becomes "coq10".
                    i = -1;
                }
            }
            return strb.ToString();
        }
        private static bool isValidChar(char chr)
        {
            int unicode = chr;
            // Accepts ASCII '0' to '9' (48 to 57) and 'a' to 'z' (97 to 122). Every other
            // character, accented letters included, is removed by the caller.
            if ((unicode > 47 && unicode < 58) || (unicode > 96 && unicode < 123))
            {
                return true;
            }
            return false;
        }
    }
}
