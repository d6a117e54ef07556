namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// The main screen's pages as MainActivity.TabSwitch names them: SecondTab is page 1 (prescribing info),
    /// ThirdTab page 2 (interaction checker), FourthTab page 0 (bookmarks); FirstTab is no page.
    /// </summary>
    public enum TabsSwitching
    {
        FirstTab,
        SecondTab,
        ThirdTab,
        FourthTab
    }
}
