namespace DrugInteractionApp.Views
{
    /// <summary>
    /// ExpandableDataAdapter imports this namespace; the app's views are in DrugInteractionApp.Droid.
    /// </summary>
    internal static class ViewsNamespace
    {
    }
}
