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
        EraseNo,
        Yes_No = YesNo,
        OK_Cancel = OkCancel,
        TryAgain_Cancel = OkCancel,
        Cancel_Proceed = Cancel,
        Cancel_OK_Change = OkCancel
    }
}
