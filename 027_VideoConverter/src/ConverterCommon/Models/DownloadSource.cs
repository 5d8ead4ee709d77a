using System;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Models
{
    /// <summary>
    /// One URL track in the downloader's queue.
    /// </summary>
    public class DownloadSource
    {
        public DownloadSource(IOptions options)
        {
            TempPath = options.TempFolder;
        }

        public URLTrackBase Track { get; set; }
        public string Name { get; set; }
        public string OutputPath { get; set; }
        public string TempPath { get; set; }
        public TimeSpan Duration { get; set; }
        public double Percent { get; set; }
        public OperationState State { get; set; }
        public DownloaderBase.OperationType Operation { get; set; }
        public QualityInfo QualityInfo { get; set; }
        public bool TryExtractAudio { get; set; }
    }
}
