using ConverterCommon.Models.Manager;

namespace VideoConverter.Models.Manager.YouTubeUploader
{
    /// <summary>
    /// One video of an upload job: the file, its title and playlist, and what the service answered.
    /// </summary>
    public class UploadSource
    {
        public string FileName { get; set; }

        public string Name { get; set; }

        public string Playlist { get; set; }

        /// <summary>
        /// Microseconds.
        /// </summary>
        public long Duration { get; set; }

        public OperationState State { get; set; }

        public double Percent { get; set; }

        public string VideoID { get; set; }
    }
}
