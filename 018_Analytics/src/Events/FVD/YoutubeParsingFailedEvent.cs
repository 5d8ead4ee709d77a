/*
 * Event carrying the URL and the error message of a failed parse, both fixed at construction.
 */
namespace Analytics.Events.FVD
{
    public class YoutubeParsingFailedEvent : IEvent
    {
        public YoutubeParsingFailedEvent(string errorUrl, string errorMessage)
        {
            ErrorUrl = errorUrl;
            ErrorMessage = errorMessage;
        }
        public string ErrorUrl { get; }
        public string ErrorMessage { get; }
    }
}
