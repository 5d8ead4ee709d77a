using System;

namespace Analytics.Events.Common
{
    public class YoutubeParsingIssueEvent : IEvent
    {
        public YoutubeParsingIssueEvent(Uri url, string type, string pageContent, string baseJs)
        {
            Url = url;
            Type = type;
            PageContent = pageContent;
            BaseJs = baseJs;
        }

        public Uri Url { get; }
        public string Type { get; }
        public string PageContent { get; }
        public string BaseJs { get; }
    }
}
