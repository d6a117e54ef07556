namespace DrugInteractionApp.Resource
{
    /// <summary>
    /// BaseActivity imports this namespace; the app's resources are in DrugInteractionApp.Droid.Resource.
    /// </summary>
    internal static class ResourceNamespace
    {
    }
}
