/*
 * Enumerations shared by the update check: the three outcomes of a check, a two-way result for
 * fetching the manifest, and the products whose names go into the update request.
 */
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
        DravotoVideoDownloader,
        DravotoVideoConverter,
        DravotoAudioConverter,
        DravotoMusicBox,
        DravotoYoutubeMp3Converter,
        DravotoVideoConverterBusiness,
        DravotoYouTubeToMP3Boom,
        DravotoBurningStudio,
        DravotoYouTubeConverter,
        DravotoYouTubeBlaster,
        Foundling,
        VideoConverterPortable
    }
}
