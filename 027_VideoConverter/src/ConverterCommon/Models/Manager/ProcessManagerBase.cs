using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Shell;
using Common;
using Common.Presets;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools.Mediator;
using NLog;
using WelroTo;

namespace ConverterCommon.Models.Manager
{
    /// <summary>
    /// Runs one job (download, conversion, upload or burn) and keeps the rows (TrackManagers) that
    /// the progress view shows for it.
    /// </summary>
    public abstract class ProcessManagerBase : IDisposable
    {
        protected static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Held while the tracks of a job are being opened, so the waiting dialog and the opening
        /// thread don't interleave.
        /// </summary>
        public static readonly Mutex OpeningMutex = new Mutex();

        /// <summary>
        /// The job started last: the downloader's messages (a source's state, a finished download, the measured
        /// downloads) go to its manager.
        /// </summary>
        private static ProcessManagerBase _runningManager;

        public static SlideShowTrack SlideShowTrack { get; set; }

        protected IOptions _options;
        protected ITempFolderManager _tempFolderManager;
        protected IEnvironmentProvider _environmentProvider;
        protected ApplicationSettings _applicationSettings;
        protected int _toYoutubeCount;
        private object _analogWaitingWindow;

        /// <summary>
        /// The waiting dialog; kept untyped underneath so a manager loads where WPF is missing (tests under Mono).
        /// </summary>
        protected Dravoto.CustomControls.AnalogWaitingInstance _analogWaiting
        {
            get { return (Dravoto.CustomControls.AnalogWaitingInstance)_analogWaitingWindow; }
            set { _analogWaitingWindow = value; }
        }
        protected bool _analogWaitingOpened;
        protected bool _tracksOpened;
        private readonly HashSet<TrackManager> _finishedTracks = new HashSet<TrackManager>();

        static ProcessManagerBase()
        {
            Mediator.Instance.Register(index => _runningManager?.DownloadTrackStateChangedHandler(index), ViewModelMessage.SourceStateChanged);
            Mediator.Instance.Register(index => _runningManager?.DownloadTrackManageFinishedHandler(index), ViewModelMessage.TrackFinishedDownload);
            Mediator.Instance.Register(size => _runningManager?.DownloaderDetectionFinished(size), ViewModelMessage.CheckTrackSize);
        }

        protected ProcessManagerBase(ISettings settings, IOptions options, DownloaderBase downloader = null)
        {
            _options = options;
            ConvertProperties = settings;
            Downloader = downloader;
            Estimator = new SizeEstimator();
        }

        public event Action ConversionStartedEvent;

        public event Action<int> TrackManagerStateChanged;

        public event Action<int> TrackManagerPercentChanged;

        public event Action DownloadsFinished;

        public DownloaderBase Downloader { get; protected set; }

        public ConverterBase BaseConverter { get; protected set; }

        public SizeEstimator Estimator { get; }

        public List<TrackManager> TrackManagers { get; } = new List<TrackManager>();

        public virtual ProcessState State { get; set; }

        public virtual double Progress
        {
            get { return 0; }
        }

        public double DoubleProgress
        {
            get { return Progress; }
        }

        public ISettings ConvertProperties { get; protected set; }

        public int DownloadsCount { get; set; }

        public int DownloadedFileCount { get; set; }

        public int BurnedDiscCount { get; set; }

        public bool ErasedBeforeBurning { get; set; }

        /// <summary>
        /// Keeps the waiting dialog open until the opening thread closes it itself.
        /// </summary>
        public static void AnalogWaitingClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Set by the program's start once its main window is shown: only then has a job a taskbar button to show its progress on.
        /// </summary>
        public static bool HasTaskbarButton { get; set; }

        /// <summary>
        /// Shows the job's progress (0..100) on the main window's taskbar button.
        /// </summary>
        public static void UpdateWindows7Bar(double progress, ProcessState state)
        {
            if (HasTaskbarButton)
                ShowOnTaskbarButton(progress, state);
        }

        private static void ShowOnTaskbarButton(double progress, ProcessState state)
        {
            var application = Application.Current;
            if (application == null)
                return;
            application.Dispatcher.BeginInvoke(new Action(() =>
            {
                var taskbar = application.MainWindow?.TaskbarItemInfo;
                if (taskbar == null)
                    return;
                taskbar.ProgressValue = Math.Max(0, Math.Min(progress, 100)) / 100;
                switch (state)
                {
                    case ProcessState.Paused:
                        taskbar.ProgressState = TaskbarItemProgressState.Paused;
                        break;
                    case ProcessState.Error:
                    case ProcessState.ErrorConversion:
                    case ProcessState.ErrorDownload:
                    case ProcessState.ErrorUpload:
                        taskbar.ProgressState = TaskbarItemProgressState.Error;
                        break;
                    case ProcessState.Finished:
                    case ProcessState.Cancelled:
                    case ProcessState.None:
                        taskbar.ProgressState = TaskbarItemProgressState.None;
                        break;
                    default:
                        taskbar.ProgressState = TaskbarItemProgressState.Normal;
                        break;
                }
            }));
        }

        public virtual void Init()
        {
            TrackManagers.Clear();
            _finishedTracks.Clear();
            State = ProcessState.None;
            _runningManager = this;
        }

        public virtual bool CanPause()
        {
            return false;
        }

        public virtual void Pause()
        {
            State = ProcessState.Paused;
        }

        public virtual void Resume()
        {
            State = ProcessState.Converting;
        }

        public virtual void Cancel()
        {
            State = ProcessState.Cancelled;
        }

        public virtual bool Convert()
        {
            return false;
        }

        public virtual bool PrepareConverterToConvert(int trackCount)
        {
            return true;
        }

        public virtual void FillOutputFileNames()
        {
        }

        public virtual bool CreateTempFolder(long sizeInBytes)
        {
            return true;
        }

        public virtual void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
        }

        public virtual void ConvertTrackStateChangedHandler(int sourceIndex)
        {
        }

        public virtual void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
        }

        public virtual void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
        }

        public virtual void DownloadTrackManageFinishedHandler(object sourceIndexObj)
        {
        }

        public virtual void DownloaderDetectionFinished(object sizeInBytesObj)
        {
        }

        public int TrackManagerIndexByIndexInConverter(int indexInConverter)
        {
            return TrackManagers.FindIndex(t => t.IndexInConverter == indexInConverter);
        }

        public int TrackManagerIndexByIndexInDownloader(int indexInDownloader)
        {
            return TrackManagers.FindIndex(t => t.IndexInDownloader == indexInDownloader);
        }

        public int TrackManagerIndexByIndexInUploader(int indexInUploader)
        {
            return TrackManagers.FindIndex(t => t.IndexInUploader == indexInUploader);
        }

        public bool IsTrackManagerStateChangedNotNull()
        {
            return TrackManagerStateChanged != null;
        }

        public void TrackManagerStateChangedCall(int index)
        {
            TrackManagerStateChanged?.Invoke(index);
        }

        public void TrackManagerPercentChangedCall(int index)
        {
            TrackManagerPercentChanged?.Invoke(index);
        }

        /// <summary>
        /// How many rows stay last, below every finished row (none here).
        /// </summary>
        protected virtual int RowsKeptLast
        {
            get { return 0; }
        }

        /// <summary>
        /// Moves a finished row below the rows still running, once, but above the rows kept last; the rows between shift up.
        /// </summary>
        protected void MoveFinishedTrack(int index)
        {
            if (index < 0 || index >= TrackManagers.Count)
                return;
            var trackManager = TrackManagers[index];
            if (!_finishedTracks.Add(trackManager))
                return;
            int target = TrackManagers.Count - RowsKeptLast - _finishedTracks.Count;
            if (target <= index)
                return;
            TrackManagers.RemoveAt(index);
            TrackManagers.Insert(target, trackManager);
            for (int i = index; i <= target; i++)
                TrackManagerStateChangedCall(i);
        }

        /// <summary>
        /// One row for the whole download list, then a row per URL track; urlTracks gets the URL
        /// tracks of the job in their order.
        /// </summary>
        protected List<TrackManager> CreateDownloadTrackManagersList(out List<URLTrackBase> urlTracks)
        {
            urlTracks = Track.Tracks.OfType<URLTrackBase>().ToList();
            var list = new List<TrackManager>();
            if (urlTracks.Count == 0)
                return list;
            list.Add(new TrackManager { IsDownloadsList = true, State = ProcessState.WaitingDownload });
            for (int i = 0; i < urlTracks.Count; i++)
            {
                list.Add(new TrackManager
                {
                    Track = urlTracks[i],
                    Name = urlTracks[i].Title,
                    Duration = urlTracks[i].Duration,
                    IsDownload = true,
                    IndexInDownloader = i,
                    State = ProcessState.WaitingDownload
                });
            }
            return list;
        }

        /// <summary>
        /// The download-list row follows the downloader: its progress, and Downloaded once every
        /// download has ended.
        /// </summary>
        protected void UpdateDownloadListTrack()
        {
            int index = TrackManagers.FindIndex(t => t.IsDownloadsList);
            if (index == -1 || Downloader == null)
                return;
            TrackManagers[index].Percent = Downloader.Progress;
            if (DownloadsCount == DownloadedFileCount)
                TrackManagers[index].State = ProcessState.Downloaded;
            TrackManagerStateChangedCall(index);
        }

        protected void RaiseDownloadsFinished()
        {
            DownloadsFinished?.Invoke();
        }

        protected void RaiseConversionStartedEvent()
        {
            ConversionStartedEvent?.Invoke();
        }

        /// <summary>
        /// Keeps the reported progress within 0..100.
        /// </summary>
        protected double RecalculateProgress(double progress)
        {
            if (double.IsNaN(progress) || progress < 0)
                return 0;
            return Math.Min(progress, 100);
        }

        /// <summary>
        /// The row text of a source: its output video, audio and length.
        /// </summary>
        public virtual string FormatProperties(FormatCodecVideo formatVideo, FormatCodecAudio formatAudio, TimeSpan duration)
        {
            string properties = string.Empty;
            if (formatVideo != null)
                properties = OutputPropertiesCalcBase.VideoPropsString(formatVideo, OutputPropertiesCalcBase.VideoPropType.All) + " — ";
            properties += OutputPropertiesCalcBase.AudioPropsString(formatAudio, OutputPropertiesCalcBase.AudioPropType.All);
            return properties + " — " + TimeSpanToStringConverter.Convert(duration, false);
        }

        /// <summary>
        /// The output formats a preset gives for a download of the given quality.
        /// </summary>
        public virtual void FormatProperties(QualityInfo qInfo, Preset preset, TimeSpan duration, out FormatCodecVideo formatVideo, out FormatCodecAudio formatAudio)
        {
            formatVideo = qInfo?.Video == null ? null : OutputPropertiesCalcBase.OutputFormatVideo(preset, qInfo.Video);
            formatAudio = OutputPropertiesCalcBase.OutputFormatAudio(preset, qInfo?.Audio);
        }

        public string FormatProperties(QualityInfo qInfo, Preset preset, TimeSpan duration)
        {
            FormatCodecVideo formatVideo;
            FormatCodecAudio formatAudio;
            FormatProperties(qInfo, preset, duration, out formatVideo, out formatAudio);
            return FormatProperties(formatVideo, formatAudio, duration);
        }

        /// <summary>
        /// Later repeats of a name, and names already in the folder, get " (1)", " (2)", ... before the extension.
        /// </summary>
        public static List<string> UniqueFileNames(List<string> fileNames, string outputFolder)
        {
            var result = new List<string>();
            foreach (var name in fileNames)
            {
                string candidate = name;
                for (int i = 1; result.Contains(candidate) || (!string.IsNullOrEmpty(outputFolder) && System.IO.File.Exists(System.IO.Path.Combine(outputFolder, candidate))); i++)
                    candidate = System.IO.Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + System.IO.Path.GetExtension(name);
                result.Add(candidate);
            }
            return result;
        }

        public virtual void Dispose()
        {
            if (Downloader != null)
                Downloader.Dispose();
            if (BaseConverter != null)
                BaseConverter.Dispose();
        }

        /// <summary>
        /// A row of the progress view.
        /// </summary>
        public class TrackManager
        {
            public Track Track { get; set; }
            public string Name { get; set; }
            public string FileName { get; set; }
            public string FormatProperties { get; set; }
            public string PlaylistName { get; set; }
            public TimeSpan Duration { get; set; }
            public ProcessState State { get; set; }
            public double Percent { get; set; }
            public int IndexInConverter { get; set; } = -1;
            public int IndexInDownloader { get; set; } = -1;
            public int IndexInUploader { get; set; } = -1;
            public bool IsDownload { get; set; }
            public bool IsDownloadsList { get; set; }
            public bool IsPlayList { get; set; }
            public bool IsSubTrack { get; set; }
        }
    }
}
