namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Told by ScrollViewExt of each change of its scroll position.
    /// </summary>
    public interface IScrollViewListener
    {
        void OnScrollChanged(ScrollViewExt scrollView, int x, int y, int oldx, int oldy);
    }
}
