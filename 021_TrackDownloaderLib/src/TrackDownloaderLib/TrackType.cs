namespace TrackDownloaderLib
{
    /// <summary>
    /// Track ids (tkhd track_ID) of the tracks TrackDownloader fetches from an MP4 file.
    /// </summary>
    public enum TrackType : uint
    {
        TRACK_AUDIO_MPEG4_AAC = 2
    }
}
