namespace Common.DravotoDialogs
{
    /// <summary>
    /// Icon a DravotoDialog shows; it also picks the default caption.
    /// </summary>
    public enum DravotoDialogIcon
    {
        None,
        Information,
        Question,
        Warning,
        Success,
        Error,
        Info,
        Ask,
        Attention,
        EraseDisc,
        Okay,
        Successful,
        Tick
    }
}
