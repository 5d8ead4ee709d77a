namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// A title of a DVD read as a source.
    /// </summary>
    public class DVDTitleTrack : VideoTrack
    {
        public string DVDFolder { get; set; }

        public int TitleID { get; set; }
    }
}
