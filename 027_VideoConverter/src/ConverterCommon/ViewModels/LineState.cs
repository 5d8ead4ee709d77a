namespace ConverterCommon.ViewModels
{
    /// <summary>
    /// How a progress line shows: with its progress, collapsed (a playlist's children hidden), or cut
    /// to its result once its job has ended.
    /// </summary>
    public enum LineState
    {
        Progress,
        Hidden,
        Cut
    }
}
