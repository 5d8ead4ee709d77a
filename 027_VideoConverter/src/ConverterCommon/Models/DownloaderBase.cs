using System.Collections.Generic;
using System;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Downloads the job's URL tracks before they are converted.
    /// </summary>
    public abstract class DownloaderBase : IDisposable
    {
        public enum OperationType
        {
            Detect,
            FFmpegDetect,
            Analization,
            GetInfo,
            SelectOutputVideoPath,
            Download,
            DetectAndDownload,
            DetectAndDonloadDASH,
            ExtractAudio,
            DownloadAndExtractAudio,
            DetectAndExtractAudio
        }

        public enum DownloadError
        {
            NoError,
            InternetProblems,
            NotFound,
            NotEnoughFreeSpace,
            SegmentNotFound,
            SystemError,
            IntegrityCheckFail,
            InfoProblem
        }

        protected ISettings _convertProperties;
        protected double _progress;
        protected long _totalDuration;

        protected DownloaderBase(ISettings cProps)
        {
            _convertProperties = cProps;
        }

        public abstract List<DownloadSource> DownloadSourceQueue { get; }

        public List<URLTrackBase> Tracks { get; protected set; }

        public OperationState State { get; protected set; }

        public double Progress { get { return _progress; } }

        public long TotalDuration { get { return _totalDuration; } }

        public abstract void Init();

        public abstract bool Download(List<URLTrackBase> tracks);

        public abstract void Cancel(object obj = null);

        public abstract void Pause();

        public abstract void Resume();

        public abstract void ShowErrorMessage();

        public abstract void UpdateSettings(ISettings settings);

        public abstract QualityInfo QualityInfoToDownload(URLTrackBase track, ISettings cProps);

        public virtual void Dispose()
        {
        }
    }
}
