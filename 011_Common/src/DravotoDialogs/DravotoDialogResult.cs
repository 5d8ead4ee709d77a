namespace Common.DravotoDialogs
{
    /// <summary>
    /// Button a DravotoDialog was closed with.
    /// </summary>
    public enum DravotoDialogResult
    {
        None,
        OK,
        Ok = OK,
        Cancel,
        Yes,
        No,
        Retry,
        Ignore,
        Close,
        Proceed,
        Refresh,
        Erase,
        Burn,
        Custom,
        CustomDiscProperties
    }
}
