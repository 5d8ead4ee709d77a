using AlvaLin;

namespace TrackDownloaderLib
{
    /// <summary>
    /// Media types of a downloaded quality, by its container format.
    /// </summary>
    public enum M4fDecodeMediaType
    {
        M4fMediaProxyAACVideoAVC1 = FormatType.MP4
    }
}
