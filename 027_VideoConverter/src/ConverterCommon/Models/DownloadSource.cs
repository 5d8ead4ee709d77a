using ConverterCommon.DataConverters;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using System.IO;

namespace ConverterCommon.Models
{
    /// <summary>
    /// One URL track in the downloader's queue: the track is downloaded to its FileName (the manager sets it
    /// in the temp folder), an audio-only attempt to TempPath first.
    /// </summary>
    public class DownloadSource
    {
        private readonly IOptions _options;

        public DownloadSource(IOptions options)
        {
            _options = options;
        }

        public URLTrackBase Track { get; set; }
        public string Name { get; set; }
        public double Percent { get; set; }
        public OperationState State { get; set; }
        public DownloaderBase.OperationType Operation { get; set; }
        public QualityInfo QualityInfo { get; set; }
        public bool TryExtractAudio { get; set; }

        /// <summary> The download action (DownloaderCommon) of the source. </summary>
        public object Downloader { get; set; }

        public string OutputPath
        {
            get { return Track.FileName; }
        }

        public string TempPath
        {
            get { return Path.Combine(_options.TempFolder ?? Path.GetTempPath(), Path.GetFileName(Track.FileName) + ".audio"); }
        }

        /// <summary> The track's duration in microseconds. </summary>
        public long Duration
        {
            get { return Track == null ? 0 : TimeSpanToMicroSecsConverter.Convert(Track.Duration); }
        }
    }
}
