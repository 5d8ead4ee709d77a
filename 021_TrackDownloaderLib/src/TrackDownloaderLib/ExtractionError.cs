namespace TrackDownloaderLib
{
    /// <summary>
    /// Results of AudioExtractor; zero is success.
    /// </summary>
    public enum ExtractionError : uint
    {
        TRACK_EXTRACTION_OK = 0,
        TRACK_EXTRACTION_FAILED = 1,
        TRACK_EXTRACTION_OPEN_FILE_FAILED = 2,
        TRACK_EXTRACTION_CREATE_FILE_FAILED = 3
    }
}
