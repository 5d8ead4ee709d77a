namespace Analytics.Events.FVC
{
    public class FvcFinishVideoDownloadEvent : IEvent
    {
        public FvcFinishVideoDownloadEvent(string format, string duration, int videoWidth, int videoHeight, long size, bool useDash, bool isHls = false)
        {
            Format = format;
            Duration = duration;
            VideoQuality = $"{videoWidth}x{videoHeight}";
            Size = size;
            UseDash = useDash;
            IsHls = isHls;
        }

        public string Format { get; }
        public string Duration { get; }
        public string VideoQuality { get; }
        public long Size { get; }
        public bool UseDash { get; }
        public bool IsHls { get; }
    }
}
