// Stand-in for Google.Apis.YouTube.v3 (not served): the video resource the uploader sends.
using System.Collections.Generic;

namespace Google.Apis.YouTube.v3.Data
{
    public class Video
    {
        public string Id { get; set; }
        public VideoSnippet Snippet { get; set; }
        public VideoStatus Status { get; set; }
    }

    public class VideoSnippet
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public IList<string> Tags { get; set; }
        public string CategoryId { get; set; }
    }

    public class VideoStatus
    {
        public string PrivacyStatus { get; set; }
    }
}
