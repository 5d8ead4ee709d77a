/*
 * Event for an added URL. Link validity defaults to null when not given, and the video count
 * defaults to 0.
 */
namespace Analytics.Events.FVD
{
    public class AddUrlToDownloadEvent : IEvent
    {
        public AddUrlToDownloadEvent(string url, bool? isValidLink = null, int videoCount = 0)
        {
            IsValidLink = isValidLink;
            VideoCount = videoCount;
            Url = url;
        }

        public bool? IsValidLink { get; }
        public int VideoCount { get; }
        public string Url { get; }
    }
}
