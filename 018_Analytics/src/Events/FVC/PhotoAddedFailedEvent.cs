namespace Analytics.Events.FVC
{
    public class PhotoAddedFailedEvent : IEvent
    {
        public string Extension { get; set; }
        public object FileSize { get; set; }
        public object GeneralFormat { get; set; }
        public string Source { get; set; }
    }
}
