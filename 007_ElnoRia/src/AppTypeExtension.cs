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

            switch (appType)
            {
                case AppType.VideoDownloader:
                    return VideoDownloader;
                case AppType.VideoConverter:
                    return VideoConverter;
                case AppType.AudioConverter:
                    return AudioConverter;
                case AppType.MusicBox:
                    return MusicBox;
                case AppType.YoutubeMp3Converter:
                    return YoutubeMp3Converter;
                case AppType.VideoConverterBusiness:
                    return VideoConverterBusiness;
                case AppType.YoutubeToMp3Boom:
                    return YoutubeToMp3Boom;
                default:
                    return string.Empty;
            }
        }
    }
}
