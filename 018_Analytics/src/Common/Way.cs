namespace Analytics.Common
{
    /// <summary>
    /// How an item reached the list.
    /// </summary>
    public enum Way
    {
        MainWindowButtons,
        Clipboard
    }
}
