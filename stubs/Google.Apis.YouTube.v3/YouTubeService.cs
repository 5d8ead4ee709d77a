// Stand-in for Google.Apis.YouTube.v3 (not served): the YouTube service as the uploader calls it; it reaches no server.
using Google.Apis.Services;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService
    {
        public YouTubeService(BaseClientService.Initializer initializer)
        {
            Initializer = initializer;
            Videos = new VideosResource(this);
        }

        public BaseClientService.Initializer Initializer { get; }
        public virtual VideosResource Videos { get; }

        public class Scope
        {
            public static string YoutubeUpload = "https://www.googleapis.com/auth/youtube.upload";
        }
    }
}
