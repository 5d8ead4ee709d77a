/*
 * Event describing a download by format, duration, size and VideoQuality. The constructor builds
 * VideoQuality as width x height, so 1280 and 720 give "1280x720"; all values are read-only.
 */
namespace Analytics.Events.FVD
{
    public class StartDownloadEvent : IEvent
    {
        public StartDownloadEvent(string format, string duration, int videoWidth, int videoHeight, long size)
        {
            Format = format;
            Duration = duration;
            VideoQuality = $"{videoWidth}x{videoHeight}";
            Size = size;
        }

        public string Format { get; }
        public string Duration { get; }
        public string VideoQuality { get; }
        public long Size { get; }
    }
}
