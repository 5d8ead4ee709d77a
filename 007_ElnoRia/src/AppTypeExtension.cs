/*
 * Turns an AppType into the text used as the product id in update requests and as a registry key
 * name.
 */
namespace ElnoRia
{
    public static class AppTypeExtension
    {
        public static string GetString(this AppType appType)
        {
            const string VideoDownloader = "DravotoVideoDownloader";
            const string VideoConverter = "DravotoVideoConverter";
            const string AudioConverter = "DravotoAudioConverter";
            const string MusicBox = "DravotoMusicBox";
            const string YoutubeMp3Converter = "DravotoYoutubeMp3Converter";
            const string VideoConverterBusiness = "DravotoVideoConverterBusiness";
            const string YoutubeToMp3Boom = "DravotoYouTubeToMP3Boom";

            // Seven members map to constants equal to their own names, and the rest fall to
            // ToString, so every named member yields its exact member name, e.g. DravotoMusicBox
            // gives "DravotoMusicBox".
            switch (appType)
            {
                case AppType.DravotoVideoDownloader:
                    return VideoDownloader;
                case AppType.DravotoVideoConverter:
                    return VideoConverter;
                case AppType.DravotoAudioConverter:
                    return AudioConverter;
                case AppType.DravotoMusicBox:
                    return MusicBox;
                case AppType.DravotoYoutubeMp3Converter:
                    return YoutubeMp3Converter;
                case AppType.DravotoVideoConverterBusiness:
                    return VideoConverterBusiness;
                case AppType.DravotoYouTubeToMP3Boom:
                    return YoutubeToMp3Boom;
                default:
                    // A value cast from an integer outside the enum reaches here and comes back as
                    // its digits, e.g. (AppType)99 gives "99".
                    return appType.ToString();
            }
        }

        /// <summary>
        /// The key under Software\Dravoto that holds the application's settings.
        /// </summary>
        public static string GetRegistryPath(AppType appType)
        {
            // Not an extension method, so it is called as AppTypeExtension.GetRegistryPath(x); it
            // returns the same text as GetString.
            return appType.GetString();
        }
    }
}
