namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// An audio file on disk, shown with a cover image.
    /// </summary>
    public class AudioTrack : Track
    {
        public string FileName { get; set; }

        public string ImageFileName { get; set; }
    }
}
