/*
 * Message kinds with implicit integer values counting from zero in declaration order, so
 * LoginPasswordChanged is 0.
 */
namespace VideoConverter.Tools.Mediator
{
    public enum ViewModelMessage
    {
        // signin
        LoginPasswordChanged,
        LoginCompleted,
        LoginCancelled,
        CapsLockStatus,
        MediaFileStatusChanged,
        QualitySelectViewGridColumnSizeChanged,
        MainWindowActivateRequested,
        BrowserPluginMessageReceived,
        ApplicationClosing,
        AutomationViewModelCreated,
        MainViewShowed,
        AddAccountConfirmed,
        EditAccountConfirmed,
        AddAccountCancelled,
        EditAccountCancelled,
        AccountSiteChanged,
        /// <summary>
        /// Adding members at the end keeps existing values; inserting earlier renumbers all later
        /// members.
        /// </summary>
        CloseAccountDropOuts
    }
}
