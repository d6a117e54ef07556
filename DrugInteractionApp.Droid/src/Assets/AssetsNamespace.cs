namespace DrugInteractionApp.Assets
{
    /// <summary>
    /// SearchBarAndAlternatives imports this namespace; the app has no assets.
    /// </summary>
    internal static class AssetsNamespace
    {
    }
}
