namespace Dravoto.CustomControls.Enums
{
    /// <summary>
    /// Mark a RadioMenuItem shows beside its header.
    /// </summary>
    public enum MenuItemMode
    {
        Simple,
        RadioMark,
        CheckMark
    }
}
