using ConverterCommon.Models.Tracks;
using NewApiYouTubeUpload;
using VideoConverter.Models.Converter;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Manager
{
    public partial class UploadManager
    {
        private readonly YouTubeSettings _youTubeSettings;

        public Account CurrentYoutubeAccount;
        public GoogleAuthorizationResult AuthorizationResult;

        public YouTubeUploader.Uploader Uploader { get; private set; }

        public YoutubeConverter Converter { get; private set; }

        /// <summary>
        /// The row text of a file uploaded as it is: its own formats and length.
        /// </summary>
        private string FormatProperties(VideoTrack track)
        {
            return FormatProperties(track.VideoFormat, track.AudioFormat, track.Duration);
        }
    }
}
