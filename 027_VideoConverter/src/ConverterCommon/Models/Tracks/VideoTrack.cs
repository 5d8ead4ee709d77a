namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// A video file on disk.
    /// </summary>
    public class VideoTrack : Track, IVideoTrack
    {
        public string FileName { get; set; }
    }
}
