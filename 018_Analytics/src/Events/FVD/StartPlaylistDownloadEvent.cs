/*
 * Only VideoQuality is fixed by the constructor, as width x height text. Format, size, duration
 * and video count are set afterward through public setters.
 */
namespace Analytics.Events.FVD
{
    public class StartPlaylistDownloadEvent : IEvent
    {
        public StartPlaylistDownloadEvent(int width, int height)
        {
            VideoQuality = $"{width}x{height}";
        }

        public string Format { get; set; }
        public string VideoQuality { get; }
        public long Size { get; set; }
        public string Duration { get; set; }
        public int CountVideo { get; set; }
    }
}
