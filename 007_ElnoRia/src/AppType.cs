namespace ElnoRia
{
    public enum UpdateStatus
    {
        Failed,
        UpToDate,
        NewVersion
    }

    public enum OperationResult
    {
        Success,
        Failed
    }

    /// <summary>
    /// In actual appid when calling "update function"
    /// </summary>
    public enum AppType
    {
        VideoDownloader,
        VideoConverter,
        AudioConverter,
        MusicBox,
        YoutubeMp3Converter,
        VideoConverterBusiness,
        YoutubeToMp3Boom
    }
}
