using Android.Content;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// The drop-down of the interaction checker's search bar: the search bar's adapter over "brand||company" names.
    /// </summary>
    public class SearchAdapter : ValsavoSearchAdapter
    {
        public SearchAdapter(Context context) : base(context)
        {
        }
    }
}
