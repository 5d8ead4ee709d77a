namespace ConverterCommon.Models.Subtitles
{
    /// <summary>
    /// The subtitles chosen for a video track; none while SelectedIndex is -1.
    /// </summary>
    public class TrackSubtitles
    {
        private readonly System.Collections.Generic.List<string> _externalFiles = new System.Collections.Generic.List<string>();

        public int SelectedIndex { get; set; } = -1;

        public string FontFamily { get; set; }

        public byte FontSize { get; set; }

        /// <summary>
        /// Adds a subtitles file the user chose beside the video's own subtitle tracks.
        /// </summary>
        public void AddExternalSubtitles(string fileName)
        {
            _externalFiles.Add(fileName);
        }

        public System.Collections.Generic.List<string> GetExternalSubtitlesFilenames()
        {
            return new System.Collections.Generic.List<string>(_externalFiles);
        }

        public bool HasSubtitles
        {
            get { return SelectedIndex >= 0; }
        }
    }
}
