namespace ConverterCommon.Models.Tracks
{
    public enum ThumbnailKind
    {
        Default,
        Preview,
        Letter = Preview
    }
}
