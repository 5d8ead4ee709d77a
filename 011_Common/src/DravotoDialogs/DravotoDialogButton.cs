namespace Common.DravotoDialogs
{
    /// <summary>
    /// Set of buttons a DravotoDialog shows.
    /// </summary>
    public enum DravotoDialogButton
    {
        OK,
        OkCancel,
        OKCancel = OkCancel,
        YesNo,
        YesNoCancel,
        Cancel,
        Yes,
        CancelRetry,
        TryAgain,
        EraseNo
    }
}
