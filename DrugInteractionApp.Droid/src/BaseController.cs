namespace DrugInteractionApp
{
    /// <summary>
    /// LogInActivity and RegisterActivity import its static members; they use none yet.
    /// </summary>
    public static class BaseController
    {
    }
}
