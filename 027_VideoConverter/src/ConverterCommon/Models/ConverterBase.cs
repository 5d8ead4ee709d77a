using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Windows.Threading;
using Common;
using Common.Presets;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using FMMediaSourceLib;
using NLog;
using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Converts the job's tracks through the engine, one ConvertSource at a time, and reports each
    /// source's state and percent by its index in SourceQueue. A timer polls the engine: progress
    /// -1 means it is idle, and a source is done when its output file exists. Sources wait (Wait),
    /// run (Running) and end Finished, Error or Cancelled.
    /// </summary>
    public abstract partial class ConverterBase : IDisposable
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
        protected Dictionary<int, URLTrackBase> _URLTracksInJoin;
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

        public SizeEstimator Estimator { get; } = new SizeEstimator();

        public int TrackCount { get; set; }

        public SlideShowTrack SlideShowTrack { get; set; }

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

        /// <summary>
        /// Where the outputs go; the free space is checked there.
        /// </summary>
        public virtual string OutputFolder
        {
            get { return null; }
        }

        public abstract double CreateSourceQueue();

        /// <summary>
        /// Fills the single source of a join; its estimated size in bytes, -1 when none can be made.
        /// </summary>
        public virtual double CreateJoinSource(ConvertSource source)
        {
            return -1;
        }

        public virtual VideoCodecPreset LoadCodecPreset()
        {
            return new VideoCodecPreset();
        }

        /// <summary>
        /// A downloaded track joins the job: opened from the temp folder and queued; false when it
        /// can't be opened (its source is queued in error).
        /// </summary>
        public virtual bool AddURLTrack(URLTrackBase track, int positionInJoin, out long sizeInBytes)
        {
            sizeInBytes = 0;
            Tracks.Add(track);
            var source = new ConvertSource { Track = track, Name = track.Title, Duration = track.Duration.Convert(), State = OperationState.Wait };
            MediaSource mediaSource = new MediaSourceFile();
            if (mediaSource.Open(Path.Combine(_options?.TempFolder ?? string.Empty, track.FileName ?? string.Empty)) != 0)
                source.State = OperationState.Error;
            else
                track.MediaSource = mediaSource;
            SourceQueue.Add(source);
            StateChangedCall(SourceQueue.Count - 1);
            return source.State != OperationState.Error;
        }

        /// <summary>
        /// A disc's clip that can't be opened: the disc's source and the job end in error and the disc is not made.
        /// </summary>
        protected void FailDisc(int sourceIndex)
        {
            SourceQueue[sourceIndex].State = OperationState.Error;
            State = OperationState.Error;
            Close();
            StateChangedCall(sourceIndex);
        }

        public virtual void Init()
        {
            _timer.Stop();
            SourceQueue.Clear();
            CurrentTrackIndex = -1;
            _progress = 0;
            _convertedTracksDuration = 0;
            _delayPause = false;
            _URLTracksInJoin = null;
            Error = ErrorType.None;
            State = OperationState.Wait;
        }

        /// <summary>
        /// A fresh engine and state before a job of trackCount tracks, and the output folder made when the converter has one;
        /// false when the job can't start (FailOutputDirectory: the folder can't be made).
        /// </summary>
        public virtual bool PrepareToConvert(int trackCount)
        {
            _delayPause = false;
            TrackCount = trackCount;
            _converter = new ValviNia.VideoConverter();
            CurrentTrackIndex = -1;
            State = OperationState.Wait;
            if (OutputFolder == null)
                return true;
            try
            {
                Directory.CreateDirectory(OutputFolder);
                return true;
            }
            catch (Exception)
            {
                State = OperationState.Error;
                Error = ErrorType.FailOutputDirectory;
                return false;
            }
        }

        /// <summary>
        /// Prepares the job and fills the source queue; sizeInBytes is the estimated output size.
        /// </summary>
        public bool PrepareToConvert(int trackCount, ref long sizeInBytes)
        {
            if (!PrepareToConvert(trackCount))
                return false;
            sizeInBytes = (long)CreateSourceQueue();
            return true;
        }

        /// <summary>
        /// Starts polling the engine; a job with nothing queued and no track still to come (a download) ends at once.
        /// </summary>
        public virtual void Convert()
        {
            if (SourceQueue.Count == 0 && Tracks.Count == TrackCount)
            {
                State = OperationState.Finished;
                return;
            }
            State = OperationState.Running;
            _timer.Start();
        }

        /// <summary>
        /// One poll of the engine (progress -1: idle): finishes a cancel, or hands the finished
        /// source over and starts the next waiting one; then reports progress.
        /// </summary>
        public virtual void CheckConvertStatus(object obj, EventArgs e)
        {
            if (CheckDelayPause() || _converter == null)
                return;
            int progress = ConvertProgress;

            if (State == OperationState.Cancelling && progress == -1)
            {
                FinishCancel();
                return;
            }

            if (progress == -1 && State == OperationState.Running && (SourceQueue.Count > 0 || Tracks.Count == TrackCount))
            {
                if (CurrentTrackIndex == -1)
                {
                    StartFirstConversion();
                    return;
                }
                if (SourceQueue[CurrentTrackIndex].State == OperationState.Running)
                    HandleFinishedConversion();
                if (SourceQueue[CurrentTrackIndex].State != OperationState.Running)
                    StartNextConversion();
            }

            if (State == OperationState.Error)
                Close();
            UpdateProgress(progress);
        }

        public virtual void StartFirstConversion()
        {
            _progress = 0;
            CurrentTrackIndex = -1;
            StartNextConversion();
        }

        /// <summary>
        /// The engine went idle on the current source: done when its output file exists.
        /// </summary>
        public virtual void HandleFinishedConversion()
        {
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            CloseSource();
            if (File.Exists(current.OutputPath))
            {
                current.Percent = 100;
                current.State = OperationState.Finished;
            }
            else
            {
                _logger.Error("Convert error: After converting output file doesn't exist");
                current.State = OperationState.Error;
            }
            current.ConversionEndTime = DateTime.Now;
            LogConversionParams();
            ConvertFinishedCall(CurrentTrackIndex);
            _convertedTracksDuration += current.Duration;
            _progress = TotalDuration > 0 ? 100d * _convertedTracksDuration / TotalDuration : 100;
        }

        /// <summary>
        /// Starts the next waiting source; the job ends (finished or in error) after the last one.
        /// </summary>
        public virtual void StartNextConversion()
        {
            for (CurrentTrackIndex++; CurrentTrackIndex < SourceQueue.Count; CurrentTrackIndex++)
            {
                if (SourceQueue[CurrentTrackIndex].State != OperationState.Wait)
                    continue;
                SourceQueue[CurrentTrackIndex].State = OperationState.Running;
                StateChangedCall(CurrentTrackIndex);
                ConvertTrack();
                return;
            }
            CurrentTrackIndex = SourceQueue.Count - 1;
            if (Tracks.Count != TrackCount)
                return;
            Close();
            if (!CheckConvertErrors())
                State = OperationState.Finished;
        }

        /// <summary>
        /// The engine stopped after a cancel: the partial output goes and the job ends cancelled.
        /// </summary>
        public virtual void FinishCancel()
        {
            if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count)
                DeleteOutput(SourceQueue[CurrentTrackIndex].OutputPath);
            Close();
            State = OperationState.Cancelled;
        }

        public virtual void UpdateProgress(int progress)
        {
            if (progress < 0 || CurrentTrackIndex < 0 || CurrentTrackIndex >= SourceQueue.Count)
                return;
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            if (current.State != OperationState.Running)
                return;
            current.Percent = progress;
            if (TotalDuration > 0)
                _progress = 100d * (_convertedTracksDuration + current.Duration * progress / 100d) / TotalDuration;
            PercentChangedCall(CurrentTrackIndex);
        }

        /// <summary>
        /// Hands the current source to the engine: opened, branded when the licences ask for it,
        /// with its formats, and saved to its output path; the job fails when the output disk
        /// lacks the estimated size.
        /// </summary>
        public virtual void ConvertTrack()
        {
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            if (_tempFolderManager != null && OutputFolder != null && !_tempFolderManager.CheckFreeSpace((long)_sizeInBytes, OutputFolder))
            {
                current.State = OperationState.Error;
                Error = ErrorType.NoSpaceOnTargetDisk;
                State = OperationState.Error;
                ConvertFinishedCall(CurrentTrackIndex);
                return;
            }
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
                current.State = OperationState.Error;
                ConvertFinishedCall(CurrentTrackIndex);
            }
        }

        public virtual void Pause()
        {
            if (State != OperationState.Running)
                return;
            State = OperationState.Paused;
            if (!CanPause)
            {
                _delayPause = true;
                return;
            }
            _timer.Stop();
            if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count
                && SourceQueue[CurrentTrackIndex].State == OperationState.Running)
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
                State = OperationState.Running;
                return;
            }
            if (State != OperationState.Paused)
                return;
            State = OperationState.Running;
            _timer.Start();
            if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count
                && SourceQueue[CurrentTrackIndex].State == OperationState.Paused)
            {
                SourceQueue[CurrentTrackIndex].State = OperationState.Running;
                _converter.Resume();
                StateChangedCall(CurrentTrackIndex);
            }
        }

        /// <summary>
        /// Stops the engine; the poll that finds it idle finishes the cancel (FinishCancel).
        /// </summary>
        public virtual void Cancel()
        {
            if (State == OperationState.Running || State == OperationState.Paused)
            {
                _converter.Cancel();
                if (CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Cancelled;
                    ConvertFinishedCall(CurrentTrackIndex);
                }
                foreach (ConvertSource source in SourceQueue.Where(s => s.State == OperationState.Wait))
                {
                    source.State = OperationState.Cancelled;
                    StateChangedCall(SourceQueue.IndexOf(source));
                }
                if (State == OperationState.Paused)
                    _timer.Start();
                State = OperationState.Cancelling;
            }
            else
            {
                State = OperationState.Cancelled;
                Close();
            }
        }

        /// <summary>
        /// True (and the job in error) when a source failed.
        /// </summary>
        public virtual bool CheckConvertErrors()
        {
            if (SourceQueue.All(s => s.State != OperationState.Error))
                return false;
            Error = ErrorType.ConversionError;
            State = OperationState.Error;
            return true;
        }

        /// <summary>
        /// Stops the engine and leaves the tracks' sources as the job found them (no cuts, transforms or downloads
        /// left open).
        /// </summary>
        public virtual void Close()
        {
            _timer.Stop();
            CloseSource();
            _converter?.Close();
            RestoreTransformDeleteIntervals();
            CloseURLTrackMediaSources();
        }

        /// <summary>
        /// Lets the dispatcher run what is queued, so the window stays painted while a converter polls on the UI thread
        /// (App.DoEvents; kept here, where no WPF window type is named, so a converter polls where WPF is missing).
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => ((DispatcherFrame)f).Continue = false), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Copies a folder with its subfolders; used where a move across drives fails.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destinationFolder)
        {
            Directory.CreateDirectory(destinationFolder);
            foreach (var file in Directory.GetFiles(sourceFolder))
                File.Copy(file, Path.Combine(destinationFolder, Path.GetFileName(file)), true);
            foreach (var folder in Directory.GetDirectories(sourceFolder))
                CopyFolder(folder, Path.Combine(destinationFolder, Path.GetFileName(folder)));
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
            State = OperationState.Running;
            Pause();
            return true;
        }

        protected virtual FormatCodecVideo GetOutputVideoFormat()
        {
            return CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count ? SourceQueue[CurrentTrackIndex].VideoFormat : null;
        }

        protected virtual FormatCodecAudio GetOutputAudioFormat()
        {
            return CurrentTrackIndex >= 0 && CurrentTrackIndex < SourceQueue.Count ? SourceQueue[CurrentTrackIndex].AudioFormat : null;
        }

        /// <summary>
        /// Keeps where a downloaded track stands in the user's list, so ReorganizeURLTracks puts it back there; the first
        /// track kept at a place stays.
        /// </summary>
        protected void KeepPositionInJoin(URLTrackBase track, int positionInJoin)
        {
            if (_URLTracksInJoin == null)
                _URLTracksInJoin = new Dictionary<int, URLTrackBase>();
            if (!_URLTracksInJoin.ContainsKey(positionInJoin))
                _URLTracksInJoin.Add(positionInJoin, track);
        }

        /// <summary>
        /// Keeps the downloaded track's place in the user's list; once the last expected track has come, puts the downloads
        /// back at their places and returns true.
        /// </summary>
        protected bool KeepPositionUntilLastTrack(URLTrackBase track, int positionInJoin)
        {
            KeepPositionInJoin(track, positionInJoin);
            if (Tracks.Count != TrackCount)
                return false;
            ReorganizeURLTracks();
            _URLTracksInJoin = null;
            return true;
        }

        /// <summary>
        /// Puts the downloaded tracks of a join back in the order the user gave them.
        /// </summary>
        protected void ReorganizeURLTracks()
        {
            if (_URLTracksInJoin == null)
                return;
            foreach (var pair in _URLTracksInJoin.OrderBy(p => p.Key))
            {
                Tracks.Remove(pair.Value);
                Tracks.Insert(Math.Min(pair.Key, Tracks.Count), pair.Value);
            }
        }

        /// <summary>
        /// Logs what the current source was converted to and how long it took.
        /// </summary>
        protected void LogConversionParams()
        {
            if (CurrentTrackIndex < 0 || CurrentTrackIndex >= SourceQueue.Count)
                return;
            ConvertSource source = SourceQueue[CurrentTrackIndex];
            _logger.Info("Converted " + source.Name + " in " + (source.ConversionEndTime - source.ConversionStartTime));
            OutputPropertiesCalcBase.TraceWriteFormatVideo(GetOutputVideoFormat());
            OutputPropertiesCalcBase.TraceWriteFormatAudio(GetOutputAudioFormat());
        }

        /// <summary>
        /// The track as the engine converts it (OpenEditedSource): its media source, or its file opened, with its cuts
        /// and rotation; a slide show is built for the conversion and closed after it.
        /// </summary>
        protected virtual MediaSource OpenSource(ConvertSource convertSource)
        {
            MediaSource source = OpenEditedSource(convertSource.Track, null);
            if (convertSource.Track is SlideShowTrack)
                _openedSource = source;
            return source;
        }

        /// <summary>
        /// When needToAddBranding() says so (no licence removes the branding), the watermark is laid
        /// over the video and the logo is joined after it; MP3 output is the sound alone.
        /// </summary>
        protected virtual MediaSource AddBranding(ConvertSource convertSource, MediaSource source)
        {
            if (_needToAddBranding == null || !_needToAddBranding() || SettingsBase.CurrentFormat == "MP3")
                return source;
            _watermarkService?.AddWatermark(source);
            if (_logoJoiner == null)
                return source;
            MediaSourceJoin join = _logoJoiner.Join(source);
            convertSource.MediaSourceJoin = join;
            return join;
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
