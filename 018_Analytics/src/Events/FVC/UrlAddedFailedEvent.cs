namespace Analytics.Events.FVC
{
    public class UrlAddedFailedEvent : IEvent
    {
        public UrlAddedFailedEvent(string source, string domain, string url)
        {
            Source = source;
            Domain = domain;
            Url = url;
        }

        public string Source { get; }
        public string Domain { get; }
        public string Url { get; }
    }
}
