/*
 * As in StartPlaylistDownloadEvent, VideoQuality is built as width x height text at construction
 * and the other fields have public setters. Size here is a double.
 */
namespace Analytics.Events.FVD
{
    public class StopPlaylistDownloadEvent : IEvent
    {
        public StopPlaylistDownloadEvent(int videoWidth, int videoHeight)
        {
            VideoQuality = $"{videoWidth}x{videoHeight}";
        }

        public string Format { get; set; }
        public string VideoQuality { get; }
        public double Size { get; set; }
        public string Duration { get; set; }
        public int CountVideo { get; set; }
    }
}
