using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The quality chosen to download a URL track in: the downloader's own description of it and
    /// the video format it gives.
    /// </summary>
    public class QualityInfo
    {
        public object DownloaderQInfo { get; set; }

        public FormatCodecVideo Video { get; set; }

        public FormatCodecAudio Audio { get; set; }

        public string Extension { get; set; }

        public string ExtractAudioExtension { get; set; }
    }
}
