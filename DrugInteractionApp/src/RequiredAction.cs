namespace DrugInteractionApp
{
    /// <summary>
    /// What the app must do at startup before normal use; None means nothing further is needed.
    /// </summary>
    public enum RequiredAction
    {
        None,
        Relaunch,
        LogIn,
        CreateAccount,
        EnterScratchCard,
        CynoTo,
        DownloadData,
        ResetApplication,
        // The app's screens also name these; no call of the core answers with them yet.
        Verification,
        AlreadyDownloaded,
        NoDataAvailable,
        AlreadyRegistered,
        NoSubscription,
        ReplaceData,
        ShowMessage,
        DismissDialog,
        DataUpdated
    }
}
