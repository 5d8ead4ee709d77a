namespace Analytics.Events.FVC
{
    public class VideoAddedFailedEvent : IEvent
    {
        public string FileId { get; set; }
        public string Extension { get; set; }
        public object FileSize { get; set; }
        public object GeneralFormat { get; set; }
        public object VideoFormat { get; set; }
        public object VideoCodecId { get; set; }
        public object AudioFormat { get; set; }
        public object AudioCodecId { get; set; }
        public string Source { get; set; }
    }
}
