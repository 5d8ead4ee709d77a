/*
 * Event describing a video download. The constructor formats width and height as VideoQuality, so
 * 1920 and 1080 give "1920x1080"; duration is kept as passed.
 */
namespace Analytics.Events.FVD
{
    public class FvdVideoDownloadEvent : IEvent
    {
        public FvdVideoDownloadEvent(long size, string format, int videoWidth, int videoHeight, string duration)
        {
            Size = size;
            Format = format;
            VideoQuality = $"{videoWidth}x{videoHeight}";
            Duration = duration;
        }

        public long Size { get; }
        public string Format { get; }
        public string Duration { get; set; }
        public string VideoQuality { get; set; }
    }
}
