/*
 * Event pairing a URL that failed to parse with its error message. Both values are stored as
 * given, and neither sender here maps the event.
 */
namespace Analytics.Events.FVC
{
    public class YoutubeParsingFailedEvent : IEvent
    {
        public YoutubeParsingFailedEvent(string errorUrl, string errorMessage)
        {
            this.ErrorUrl = errorUrl;
            this.ErrorMessage = errorMessage;
        }

        public string ErrorUrl { get; }
        public string ErrorMessage { get; }
    }
}
