using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Windows.Threading;
using Common;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using FMMediaSourceLib;
using NLog;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Converts the job's tracks through the engine, one ConvertSource at a time, and reports each
    /// source's state and percent by its index in SourceQueue. A timer polls the engine: progress
    /// -1 means it is idle, and a source is done when its output file exists.
    /// </summary>
    public abstract class ConverterBase : IDisposable
    {
        public const int HDWidth = 1280;

        public const int HDHeight = 720;

        protected static Logger _logger = LogManager.GetCurrentClassLogger();

        protected IOptions _options;
        protected ITempFolderManager _tempFolderManager;
        protected IEnvironmentProvider _environmentProvider;
        protected ApplicationSettings _applicationSettings;
        protected readonly Func<bool> _needToAddBranding;
        protected readonly LogoJoiner _logoJoiner;
        protected readonly WatermarkService _watermarkService;
        protected ValviNia.VideoConverter _converter;
        protected readonly DispatcherTimer _timer;
        protected double _progress;
        protected long _convertedTracksDuration;
        protected bool _delayPause;
        protected double _sizeInBytes;
        private MediaSource _openedSource;

        protected ConverterBase(ISettings settings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager,
            LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider = null,
            ApplicationSettings applicationSettings = null)
        {
            _options = options;
            _needToAddBranding = needToAddBranding;
            _tempFolderManager = tempFolderManager;
            _logoJoiner = logoJoiner;
            _watermarkService = watermarkService;
            _environmentProvider = environmentProvider;
            _applicationSettings = applicationSettings;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            _timer.Tick += CheckConvertStatus;
            CurrentTrackIndex = -1;
        }

        public event Action<int> ConvertFinished;

        public event Action<int> StateChanged;

        public event Action<int> PercentChanged;

        public List<Track> Tracks { get; } = new List<Track>();

        public List<ConvertSource> SourceQueue { get; } = new List<ConvertSource>();

        public int TrackCount { get; set; }

        public OperationState State { get; protected set; }

        public ErrorType Error { get; set; }

        public virtual double Progress
        {
            get { return _progress; }
            protected set { _progress = value; }
        }

        public long TotalDuration { get; set; }

        public int CurrentTrackIndex { get; protected set; }

        public virtual bool CanPause
        {
            get { return true; }
        }

        /// <summary>
        /// The engine's progress of the current source (0..100), -1 when it is idle.
        /// </summary>
        public virtual int ConvertProgress
        {
            get
            {
                try
                {
                    return _converter?.Progress ?? -1;
                }
                catch (Exception e)
                {
                    _logger.Info(e, "ConvertProgress get property");
                    return 0;
                }
            }
        }

        public abstract double CreateSourceQueue();

        public virtual void Init()
        {
            _timer.Stop();
            SourceQueue.Clear();
            CurrentTrackIndex = -1;
            _progress = 0;
            _convertedTracksDuration = 0;
            _delayPause = false;
            Error = ErrorType.None;
            State = OperationState.NotStarted;
            _converter = new ValviNia.VideoConverter();
        }

        public virtual void Convert()
        {
            if (SourceQueue.Count == 0)
            {
                State = OperationState.ConversionFinished;
                return;
            }
            CurrentTrackIndex = -1;
            State = OperationState.Converting;
            _timer.Start();
        }

        /// <summary>
        /// One poll of the engine: finishes a cancel once the engine is idle, starts the next
        /// waiting source when it is idle, and reports progress.
        /// </summary>
        public virtual void CheckConvertStatus(object obj, EventArgs e)
        {
            if (CheckDelayPause() || _converter == null)
                return;
            int progress = ConvertProgress;

            if (State == OperationState.Canceled)
            {
                if (progress != -1)
                    return;
                if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count)
                    DeleteOutput(SourceQueue[CurrentTrackIndex].OutputPath);
                Close();
                State = OperationState.Stopped;
                return;
            }

            if (progress == -1 && State == OperationState.Converting)
            {
                if (CurrentTrackIndex >= 0 && SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
                {
                    ConvertSource current = SourceQueue[CurrentTrackIndex];
                    CloseSource();
                    if (File.Exists(current.OutputPath))
                    {
                        current.ConversionEndTime = DateTime.Now;
                        current.Percent = 100;
                        current.State = OperationState.ConversionFinished;
                    }
                    else
                    {
                        _logger.Error("Convert error: After converting output file doesn't exist");
                        current.State = OperationState.ConversionError;
                    }
                    _convertedTracksDuration += current.Duration;
                    _progress = TotalDuration > 0 ? 100d * _convertedTracksDuration / TotalDuration : 100;
                    ConvertFinishedCall(CurrentTrackIndex);
                }
                if (!StartNextSource())
                {
                    Close();
                    if (!CheckConvertErrors())
                        State = OperationState.ConversionFinished;
                }
                return;
            }

            if (State == OperationState.ConversionError)
                Close();
            UpdateProgress(progress);
        }

        public virtual void UpdateProgress(int progress)
        {
            if (progress < 0 || CurrentTrackIndex < 0 || CurrentTrackIndex >= SourceQueue.Count)
                return;
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            if (current.State != OperationState.Converting)
                return;
            current.Percent = progress;
            if (TotalDuration > 0)
                _progress = 100d * (_convertedTracksDuration + current.Duration * progress / 100d) / TotalDuration;
            PercentChangedCall(CurrentTrackIndex);
        }

        /// <summary>
        /// Hands the current source to the engine: opened, branded when the licences ask for it,
        /// with its formats, and saved to its output path.
        /// </summary>
        public virtual void ConvertTrack()
        {
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            int convertResult;
            try
            {
                MediaSource source = OpenSource(current);
                source = AddBranding(current, source);
                _converter.SetFileFormat(current.FormatFile);
                if (current.AudioFormat != null)
                    _converter.SetTrackFormat(32, 0, current.AudioFormat);
                if (current.DelInterval != null)
                    source.SetDeleteInterval(current.DelInterval);
                _converter.SetSource(source);
                if (current.VideoFormat != null)
                    _converter.SetTrackFormat(16, 0, current.VideoFormat);
                _converter.SetTempDirectory(_options?.TempFolder);
                current.ConversionStartTime = DateTime.Now;
                convertResult = _converter.Save(current.OutputPath);
                _logger.Info("Converter.Save returns " + convertResult);
            }
            catch (Exception exception)
            {
                _logger.Error("Converter.ConvertTrack Exception: " + exception);
                convertResult = 1;
            }

            if (convertResult != 0)
            {
                CloseSource();
                current.State = OperationState.ConversionError;
                ConvertFinishedCall(CurrentTrackIndex);
            }
            else
            {
                current.State = OperationState.Converting;
                StateChangedCall(CurrentTrackIndex);
            }
        }

        public virtual void Pause()
        {
            if (State != OperationState.Converting)
                return;
            State = OperationState.Paused;
            if (!CanPause)
            {
                _delayPause = true;
                return;
            }
            _timer.Stop();
            if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count
                && SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
            {
                SourceQueue[CurrentTrackIndex].State = OperationState.Paused;
                _converter.Pause();
                StateChangedCall(CurrentTrackIndex);
            }
        }

        public virtual void Resume()
        {
            if (_delayPause)
            {
                _delayPause = false;
                State = OperationState.Converting;
                return;
            }
            if (State != OperationState.Paused)
                return;
            State = OperationState.Converting;
            _timer.Start();
            if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count
                && SourceQueue[CurrentTrackIndex].State == OperationState.Paused)
            {
                SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                _converter.Resume();
                StateChangedCall(CurrentTrackIndex);
            }
        }

        /// <summary>
        /// Stops the engine; the next poll that finds it idle deletes the partial output and ends the job.
        /// </summary>
        public virtual void Cancel()
        {
            if (State == OperationState.Converting || State == OperationState.Paused)
            {
                _converter.Cancel();
                if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Stopped;
                    ConvertFinishedCall(CurrentTrackIndex);
                }
                foreach (ConvertSource source in SourceQueue.Where(s => s.State == OperationState.Waiting))
                    source.State = OperationState.Stopped;
                if (State == OperationState.Paused)
                    _timer.Start();
                State = OperationState.Canceled;
            }
            else
            {
                State = OperationState.Stopped;
                Close();
            }
        }

        /// <summary>
        /// True (and the job in error) when a source failed.
        /// </summary>
        public virtual bool CheckConvertErrors()
        {
            if (SourceQueue.All(s => s.State != OperationState.ConversionError))
                return false;
            Error = ErrorType.ConversionError;
            State = OperationState.ConversionError;
            return true;
        }

        public virtual void Close()
        {
            _timer.Stop();
            CloseSource();
            _converter?.Close();
        }

        /// <summary>
        /// Replaces the characters a file name can't hold with "_"; true when one was found.
        /// </summary>
        public static bool ContainsUnwantedSymbols(ref string name)
        {
            if (name == null)
                return false;
            char[] invalid = Path.GetInvalidFileNameChars();
            if (name.IndexOfAny(invalid) == -1)
                return false;
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return true;
        }

        public void StateChangedCall(int sourceIndex)
        {
            StateChanged?.Invoke(sourceIndex);
        }

        public void PercentChangedCall(int sourceIndex)
        {
            PercentChanged?.Invoke(sourceIndex);
        }

        public void ConvertFinishedCall(int sourceIndex)
        {
            ConvertFinished?.Invoke(sourceIndex);
        }

        protected void OnStateChanged(int sourceIndex)
        {
            StateChangedCall(sourceIndex);
        }

        protected void OnPercentChanged(int sourceIndex)
        {
            PercentChangedCall(sourceIndex);
        }

        protected void OnConvertFinished(int sourceIndex)
        {
            ConvertFinishedCall(sourceIndex);
        }

        /// <summary>
        /// A pause asked while the engine could not pause is applied at the next poll.
        /// </summary>
        protected bool CheckDelayPause()
        {
            if (!_delayPause || !CanPause)
                return false;
            _delayPause = false;
            State = OperationState.Converting;
            Pause();
            return true;
        }

        /// <summary>
        /// The track's file opened for the engine.
        /// </summary>
        protected virtual MediaSource OpenSource(ConvertSource convertSource)
        {
            string fileName = (convertSource.Track as VideoTrack)?.FileName ?? (convertSource.Track as AudioTrack)?.FileName;
            MediaSource source = new MediaSourceFile();
            if (fileName == null || source.Open(fileName) != 0)
                throw new IOException("Source can't be opened: " + fileName);
            _openedSource = source;
            return source;
        }

        /// <summary>
        /// When needToAddBranding() says so (no licence removes the branding), the watermark is laid
        /// over the video and the logo is joined after it.
        /// </summary>
        protected virtual MediaSource AddBranding(ConvertSource convertSource, MediaSource source)
        {
            if (_needToAddBranding == null || !_needToAddBranding())
                return source;
            _watermarkService?.AddWatermark(source);
            if (_logoJoiner == null)
                return source;
            MediaSourceJoin join = _logoJoiner.Join(source);
            convertSource.MediaSourceJoin = join;
            return join;
        }

        private bool StartNextSource()
        {
            for (CurrentTrackIndex++; CurrentTrackIndex < SourceQueue.Count; CurrentTrackIndex++)
            {
                if (SourceQueue[CurrentTrackIndex].State != OperationState.Waiting)
                    continue;
                SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                ConvertTrack();
                if (SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
                    return true;
            }
            CurrentTrackIndex = SourceQueue.Count - 1;
            return false;
        }

        private void CloseSource()
        {
            _openedSource?.Close();
            _openedSource = null;
        }

        private static void DeleteOutput(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception exception)
            {
                _logger.Warn(exception, " Can not delete file ");
            }
        }

        public virtual void Dispose()
        {
            Close();
        }
    }
}
