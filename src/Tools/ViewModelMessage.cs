/*
 * Lists the message keys that the mediator passes between view models and views. A sender passes
 * its own object alongside the key. Members are numbered from zero in declaration order, so
 * inserting a name renumbers those after it.
 */
namespace VideoDownloader.Tools
{
    /// <summary>
    /// The messages view models and views exchange through Mediator&lt;ViewModelMessage&gt;.
    /// </summary>
    public enum ViewModelMessage
    {
        AccountUpdated,
        ActivateWindow,
        AutomationFoldersUpdateRequested,
        AutomationViewModelSubmitting,
        CancelAccountCreation,
        CancelAccountUpdate,
        CancelLoginTask,
        CapsLock,
        ClearFinishedItemsSelection,
        ClearSelection,
        CloseAddAccountDropOut,
        CloseAutomationDropOut,
        ClosePersistentDwonloadsDropOut,
        CloseQualityWindow,
        LimitationsViewModelIsReady,
        Login,
        NeededToUpdateAccounts,
        NewAccountCreated,
        SendLogin,
        ShowEditAccount,
        UpdatedCheckboxColumnWidth
    }
}
