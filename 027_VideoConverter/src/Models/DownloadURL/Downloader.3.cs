/*
 * Tracks a batch of URL tracks through two timer-driven phases: detection, then download or audio
 * extraction. Download builds one DownloadSource per track and starts a 250 ms DispatcherTimer.
 * CheckDetectStatus runs up to MaxTasks detections at once and picks a quality link for every
 * source that did not fail; only then does the timer switch to CheckDownloadStatus. UpdateProgress
 * turns per-source progress into row percentages and a duration-weighted overall _progress, and
 * tells the view which rows changed through Mediator messages. Pause, Resume and Cancel change
 * State; the background worker and the next tick act on that change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Common;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using DownloaderCommon;
using DownloaderCommon.Actions;
using DownloaderCommon.ErrorHandlers;
using AlvaLin;
using MediaSiteParser;
using MyDownloader.Core;
using NLog;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.DownloadURL
{
    public partial class Downloader : DownloaderBase
    {
        /// <summary>
        /// Upper limit on the number of detections CheckDetectStatus starts in its first batch;
        /// each later completed detection starts one more, so no more than this many run at once.
        /// </summary>
        private const int MaxTasks = 5;
        private const long DetectPercent = 1;
        /// <summary>
        /// Share of a source's percentage given to the audio-extraction stage; a later download
        /// after extraction fills the remaining 10 percent.
        /// </summary>
        private const long ExtractAudioPercent = 90;

        /// <summary>
        /// Polling timer; its Tick handler is CheckDetectStatus during detection and
        /// CheckDownloadStatus after it, and each handler is attached and removed in code rather
        /// than both being present together.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Runs PauseResumeWorkerDoWork, which calls Pause or Resume on each download action away
        /// from the UI thread.
        /// </summary>
        private readonly BackgroundWorker _pauseResumeWorker;
        /// <summary>
        /// One entry per track, in the order of Tracks; the index of an entry is the row index sent
        /// with UpdateRowState and UpdateProgress notifications.
        /// </summary>
        private readonly List<DownloadSource> _downloadSourceQueue;
        /// <summary>
        /// Settings used for file naming, for the MP3 and join checks, and for quality selection;
        /// the same object is also passed to the base constructor.
        /// </summary>
        private readonly SettingsBase _convertProperties;
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Last failing detection result and last download error; ShowErrorMessage reads both to
        /// choose which dialog to show.
        /// </summary>
        private ParsingResult _lastParserError;
        private DownloadError _lastDownloaderError;

        public override List<DownloadSource> DownloadSourceQueue
        {
            get { return _downloadSourceQueue; }
        }

        /// <summary>
        /// The timer made here gets no Tick handler; Init replaces it with one wired to
        /// CheckDetectStatus, so Init has to run before Download.
        /// </summary>
        public Downloader(SettingsBase cProps)
            : base(cProps)
        {
            _convertProperties = cProps;

            _downloadSourceQueue = new List<DownloadSource>();
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 250);

            _pauseResumeWorker = new BackgroundWorker();
            _pauseResumeWorker.DoWork +=
                new DoWorkEventHandler(PauseResumeWorkerDoWork);

            // A CancelMessage from any colleague calls Cancel with the message argument, which
            // Cancel ignores.
            Mediator.Instance.Register(Cancel, ViewModelMessage.CancelMessage);
        }

        /// <summary>
        /// Resets the downloader to its idle state and empties the queue; _currentTrackIndex and
        /// _totalDuration are also reset here and nowhere else in this part.
        /// </summary>
        public override void Init()
        {
            State = OperationState.Inactive;
            _progress = 0;
            _downloadSourceQueue.Clear();
            _currentTrackIndex = -1;
            _totalDuration = 0;
            // A new timer is created so that handlers attached during an earlier run (for example
            // CheckDownloadStatus) are not carried over.
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250) };
            _timer.Tick += CheckDetectStatus;

            AssignGlobalSettings.SetDefaultGlobalSettings();
        }

        /// <summary>
        /// Rebuilds the queue from Tracks, marking each source Inactive with Operation Detect so
        /// that DetectTrack can take it. Each entry of Tracks must be a URLTrack, because the
        /// foreach casts it.
        /// </summary>
        private void CreateDownloadSourceQueue()
        {
            _downloadSourceQueue.Clear();
            foreach (URLTrack track in Tracks)
            {
                DownloadSource source = new DownloadSource();
                // With ConvertSettings the name gets the preset's file extension, so a title
                // "clip" with extension "mp4" gives "clip.mp4"; other settings keep the bare
                // title.
                if (_convertProperties is ConverterCommon.Models.ConvertSettings.ConvertSettings)
                {
                    source.Name = track.Title + "." + (_convertProperties as ConverterCommon.Models.ConvertSettings.ConvertSettings).Preset.FormatFile.Extension;
                }
                else
                {
                    source.Name = track.Title;
                }

                source.State = OperationState.Inactive;
                source.Operation = OperationType.Detect;
                source.Track = track;
                source.TryExtractAudio = false;
                // Adds onto _totalDuration rather than replacing it; Init is what sets it back to
                // zero.
                _totalDuration += source.Duration;
                _downloadSourceQueue.Add(source);
            }
        }

        /// <summary>
        /// Starts a run over the given tracks and always returns true. An empty list finishes right
        /// away without starting the timer.
        /// </summary>
        public override bool Download(List<URLTrackBase> tracks)
        {
            Tracks = tracks;
            _currentTrackIndex = -1;
            if (tracks.Count > 0)
            {
                State = OperationState.Active;
            }
            else
            {
                State = OperationState.Finished;
                return true;
            }

            CreateDownloadSourceQueue();

            // Calling the handler directly starts the first batch of detections now instead of
            // after the first 250 ms tick.
            CheckDetectStatus(null, null);
            _timer.Start();

            return true;
        }

        /// <summary>
        /// Finds the first source that is Inactive with Operation Detect, marks it Active and
        /// notifies its row. It does nothing when no such source is left, so calling it more often
        /// than there are waiting sources is harmless.
        /// </summary>
        private void DetectTrack()
        {
			_logger.Info("DetectTrack");

            int index = -1;
            for (int i = 0; i < _downloadSourceQueue.Count(); i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Inactive && _downloadSourceQueue[i].Operation == OperationType.Detect)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                return;
            }
            _downloadSourceQueue[index].Operation = OperationType.Detect;
            _downloadSourceQueue[index].State = OperationState.Active;
			_logger.Info("Track index = " + index);
            Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateRowState, index);
        }

        /// <summary>
        /// Starts the transfer for the first ready source. A source is ready when it is Inactive
        /// with a Download, ExtractAudio or ExtractAudioThenDownload operation, or when its
        /// detection has Finished. Only one source is started per call.
        /// </summary>
        private void DownloadTrack()
        {
            _logger.Debug("DownloadTrack");

            int index = -1, i;
            for (i = 0; i < _downloadSourceQueue.Count(); i++)
            {
                // && binds tighter than ||, so each of the four Inactive/Finished and Operation
                // pairs is a separate alternative.
                if (_downloadSourceQueue[i].State == OperationState.Inactive
                    && _downloadSourceQueue[i].Operation == OperationType.Download
                    || _downloadSourceQueue[i].State == OperationState.Inactive
                    && _downloadSourceQueue[i].Operation == OperationType.ExtractAudio
                    || _downloadSourceQueue[i].State == OperationState.Inactive
                    && _downloadSourceQueue[i].Operation == OperationType.ExtractAudioThenDownload
                    || _downloadSourceQueue[i].State == OperationState.Finished
                    && _downloadSourceQueue[i].Operation == OperationType.Detect)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                return;
            }

            // QualityInfo must have been filled by ChooseURLsToDownload; its DownloaderQInfo is
            // the AlvaLin.QualityInfo picked by QualityInfoToDownloadStatic.
            AlvaLin.QualityInfo qInfo = (AlvaLin.QualityInfo)_downloadSourceQueue[index].QualityInfo.DownloaderQInfo;
            var track = (_downloadSourceQueue[index].Track as URLTrack).LinkInfo;
            // The audio-only path writes to TempPath and sets Operation to ExtractAudio; the
            // creator builds the download action while visiting qInfo, and that action is stored
            // and started.
            if (_convertProperties.Format == "MP3" && _downloadSourceQueue[index].TryExtractAudio)
            {
                QualityInfoActionCreator creator =
                    new QualityInfoActionCreator(track,
                        new DownloaderErrorHandler(), false,
                        null, _downloadSourceQueue[index].TempPath,
                        new MediaPathCreator("MiroViaTemp"),
                        Common.ApplicationSettings.Instance.SegmentsCount, new SimpleFileOperations());
                qInfo.Visit(creator);
                
                _downloadSourceQueue[index].Downloader = creator.DownloadAction;
                ((IPlayable)creator.DownloadAction).Start();
                
                _downloadSourceQueue[index].Operation = OperationType.ExtractAudio;
                _logger.Info("Try download audio " + Path.GetFileName(_downloadSourceQueue[index].TempPath));
            }
            else
            {
                // The full download writes straight to OutputPath with the same creator settings.
                QualityInfoActionCreator creator =
                    new QualityInfoActionCreator(track,
                        new DownloaderErrorHandler(), false,
                        null, _downloadSourceQueue[index].OutputPath,
                        new MediaPathCreator("MiroViaTemp"),
                        Common.ApplicationSettings.Instance.SegmentsCount, new SimpleFileOperations());
                qInfo.Visit(creator);

                // A source that went through ExtractAudio becomes ExtractAudioThenDownload, so
                // UpdateProgress maps its progress into the range after the extraction share; any
                // other source becomes Download.
                _downloadSourceQueue[index].Operation = _downloadSourceQueue[index].Operation == OperationType.ExtractAudio
                    ? OperationType.ExtractAudioThenDownload : OperationType.Download;
                _downloadSourceQueue[index].Downloader = creator.DownloadAction;
                ((IPlayable)creator.DownloadAction).Start();
				
				_logger.Info("Download video " + Path.GetFileName(_downloadSourceQueue[index].OutputPath));
            }

            // Setting the source Active stops this method from picking the same source again.
            _downloadSourceQueue[index].State = OperationState.Active;
        }

        /// <summary>
        /// Recomputes every row's Percent and the overall _progress. It returns true when every
        /// source is free: Inactive, Stopped, Finished, Error, or Active/Pausing with a finished
        /// action or a completed parser. CheckCancelState uses that result to decide whether a
        /// cancel can finish.
        /// </summary>
        private bool UpdateProgress()
        {
            _logger.Debug("UpdateProgress");

            double p = 0;
            long curProgress = 0;

            int count = 0;
            
            if (_progress > 100)
            {
                _logger.Debug("too big progress");
            }
            // Only Active or Pausing rows are collected here; Finished rows get their Percent
            // updated but no UpdateProgress notification.
            List<int> changedRows = new List<int>();
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                // The action is null-safe only in the branches that use it; Inactive, Finished,
                // Error and Stopped rows never touch it.
                IDownloadAction action = (IDownloadAction)_downloadSourceQueue[i].Downloader;
                switch (_downloadSourceQueue[i].State)
                {
                    // An untouched source counts as free and adds nothing to the weighted sum.
                    case OperationState.Inactive:
                        _downloadSourceQueue[i].Percent = 0;
                        count++;
                        break;

                    // The row's progress is weighted by Duration when Duration is positive;
                    // otherwise the raw percentage is added unweighted.
                    case OperationState.Active:
                    case OperationState.Pausing:

                        switch (_downloadSourceQueue[i].Operation)
                        {
                            case OperationType.Download:
                                _logger.Debug(action.State.ToString());
                                // The error is logged when any of three flag bits is set; this
                                // logging does not change the progress.
                                if (action.Error != null)
                                {
                                    if ((action.Error.Error & 16u) != 0)
                                    {
                                        _logger.Info(action.Error);
                                    }
                                    if ((action.Error.Error & 32u) != 0)
                                    {
                                        _logger.Info(action.Error);
                                    }
                                    if ((action.Error.Error & 128u) != 0)
                                    {
                                        _logger.Info(action.Error);
                                    }
                                }
                                // Error, Finished, Initialized and Stopped all count as a free
                                // action at 100 percent, so a failed transfer also fills its row.
                                if (action.State == DownloaderCommon.State.Error || action.State == DownloaderCommon.State.Finished || action.State == DownloaderCommon.State.Initialized || action.State == DownloaderCommon.State.Stopped)
                                {
                                    count++;
                                    curProgress = 100;
                                }
                                else
                                {
                                    try
                                    {
                                        // Maps 0–100 onto 1–100 so that a running download never
                                        // shows 0: progress 0 gives 1, 50 gives 50*99/100+1 = 50,
                                        // 100 gives 100. If Progress throws, the exception is
                                        // logged and curProgress keeps the value it held from the
                                        // earlier source.
                                        curProgress = (long)action.Progress * 99 / 100 + 1;
                                    }
                                    catch(Exception ex)
                                    {
                                        _logger.InfoException(_downloadSourceQueue[i].State.ToString(), ex);
                                    }
                                }
                                break;

                            // Extraction fills only the first ExtractAudioPercent: action progress
                            // 50 gives 50*90/100 = 45, and an ended action gives 90.
                            case OperationType.ExtractAudio:
                                curProgress = (long)action.Progress;
                                _logger.Debug(action.State.ToString());
                                if (action.Error != null && (action.Error.Error & 16u) != 0)
                                {
                                    _logger.Info(action.Error);
                                }
                                if (action.State == DownloaderCommon.State.Error || action.State == DownloaderCommon.State.Finished || action.State == DownloaderCommon.State.Initialized || action.State == DownloaderCommon.State.Stopped)
                                {
                                    count++;
                                    curProgress = ExtractAudioPercent;
                                }
                                else
                                {
                                    curProgress = curProgress * ExtractAudioPercent / 100;
                                }
                                break;

                            // The later download fills 90–100: action progress 50 gives 90 +
                            // 50*10/100 = 95, and an ended action gives 100.
                            case OperationType.ExtractAudioThenDownload:
                                curProgress = (long)action.Progress;
                                _logger.Info(action.State.ToString());
                                if (action.Error != null && (action.Error.Error & 16u) != 0)
                                {
                                    _logger.Info(action.Error);
                                }
                                if (action.State == DownloaderCommon.State.Error || action.State == DownloaderCommon.State.Finished || action.State == DownloaderCommon.State.Initialized || action.State == DownloaderCommon.State.Stopped)
                                {
                                    count++;
                                    curProgress = 100;
                                }
                                else
                                {
                                    curProgress = ExtractAudioPercent + curProgress * (100 - ExtractAudioPercent) / 100;
                                }
                                break;

                            // A running detection shows 0 and counts as free once its parser has
                            // completed.
                            case OperationType.Detect:
                                curProgress = 0;
                                if ((_downloadSourceQueue[i].Track as URLTrack).Parser.IsCompleted)
                                {
                                    count++;
                                }
                                break;
                        }
                        _downloadSourceQueue[i].Percent = curProgress;
                        if (_downloadSourceQueue[i].Duration > 0)
                        {
                            p += _downloadSourceQueue[i].Duration * curProgress;
                        }
                        else
                        {
                            p += curProgress;
                        }
                        changedRows.Add(i);
                        break;

                    // Ended sources always count as free; transfers show 100 and a finished or
                    // failed detection shows 1.
                    case OperationState.Finished:
                    case OperationState.Error:
                        count++;
                        switch (_downloadSourceQueue[i].Operation)
                        {
                            case OperationType.Download:
                            case OperationType.ExtractAudio:
                            case OperationType.ExtractAudioThenDownload:
                                curProgress = 100;
                                break;
                            case OperationType.Detect:
                                curProgress = 1;
                                break;
                        }
                        _downloadSourceQueue[i].Percent = Math.Min(curProgress, 100);
                        if (_downloadSourceQueue[i].Duration > 0)
                       {
                            p += _downloadSourceQueue[i].Duration * curProgress;
                        }
                        else
                        {
                            p += curProgress;
                        }
                        break;

                    // Stopped sources count as free but add nothing to the weighted sum.
                    case OperationState.Stopped:
                        count++;
                        break;

                    default:
                        break;
                }

            }
            // Turns the weighted sum into a percentage. Durations 60 and 120 at 50 and 100 percent
            // give (3000 + 12000) / 180 ≈ 83.3. With zero total duration the overall progress is
            // set to 100.
            if (_totalDuration > 0)
            {
                p /= _totalDuration;
            }
            else
            {
                p = 100;
            }
            // Clamped to 0–100 because unweighted rows can push the quotient out of range.
            _progress = Math.Max(0, Math.Min(p, 100));
            foreach (int index in changedRows)
            {
                Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateProgress, index);
            }
            _logger.Debug("UpdateProgress: " + _progress);
            // True only when every source is free in the sense above.
            return (count == _downloadSourceQueue.Count);
        }

        /// <summary>
        /// Timer handler for the detection phase. The first call starts a batch of detections;
        /// later calls record finished detections, start waiting ones, and, once every source has
        /// Finished or Error, switch the timer over to CheckDownloadStatus.
        /// </summary>
        private void CheckDetectStatus(object obj, EventArgs e)
        {
            _logger.Debug("CheckDetectStatus");

            if (_downloadSourceQueue.Count == 0)
            {
                return;
            }

            // Source 0 is still Inactive/Detect only before any detection has started, so this
            // block runs once per run and starts up to MaxTasks detections; with 3 tracks it
            // starts 3, with 8 it starts 5.
            if (_downloadSourceQueue[0].State == OperationState.Inactive && _downloadSourceQueue[0].Operation == OperationType.Detect)
            {
                for (int y = 0; y < Math.Min(MaxTasks, _downloadSourceQueue.Count); y++)
                {
                    DetectTrack();
                }
                return;
            }

            // While a cancel is pending this tick does nothing else, so no new detections start
            // after Stopping.
            if (CheckCancelState(UpdateProgress()))
            {
                return;
            }

            // Counts sources whose detection has ended; when it equals the queue length the
            // detection phase is over.
            int count = 0;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                switch (_downloadSourceQueue[i].State)
                {
                    // An Active source whose parser is still running is skipped and left Active
                    // for a later tick.
                    case OperationState.Active:
                        var track = (_downloadSourceQueue[i].Track as URLTrack);
                        if (!track.Parser.IsCompleted)
                        {
                            continue;
                        }
                        var parserError = track.Parser.LastError;
                        switch (parserError)
                        {
                            case ParsingResult.Success:
                                _downloadSourceQueue[i].State = OperationState.Finished;
                                // A successful FFmpegDetect parse marks the track as audio; any
                                // other successful parse marks it as video.
                                if (track.Parser.Operation == MediaSiteParser.OperationType.FFmpegDetect)
                                {
                                    _downloadSourceQueue[i].Track.DetectResult = URLTrackBase.DetectResultType.Audio;
                                }
                                else
                                {
                                    _downloadSourceQueue[i].Track.DetectResult = URLTrackBase.DetectResultType.Video;
                                }
                                break;
                            // A failed detection records the error for ShowErrorMessage, marks the
                            // source Error and sets the whole downloader to Error only if every
                            // source has failed.
                            default:
                                _downloadSourceQueue[i].Track.DetectResult = URLTrackBase.DetectResultType.Video;
                                _logger.Error("Detect error: Track " + _downloadSourceQueue[i].Name + " detected with error " + parserError);
                                _lastParserError = parserError;
                                _downloadSourceQueue[i].State = OperationState.Error;
                                // CheckDownloadErrors returns false when State is already Error,
                                // so the overall Error is set at most once.
                                if (CheckDownloadErrors())
                                {
                                    State = OperationState.Error;
                                }
                                Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateRowState, i);
                                break;
                        }
                        count++;
                        DetectTrack();
                        break;

                    case OperationState.Finished:
                       
                        count++;
                        break;

                    case OperationState.Error:

                        count++;
                        break;

                    default:
                        break;
                }
            }
            // Detection is complete for all sources: the detect handler is removed, and the
            // download handler is attached only if ChooseURLsToDownload accepts the results;
            // otherwise the timer stays stopped.
            if (count == _downloadSourceQueue.Count())
            {
                _timer.Stop();
                _timer.Tick -= CheckDetectStatus;
                if (ChooseURLsToDownload())
                {
                    _timer.Tick += CheckDownloadStatus;
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Returns true only when State is not yet Error and every source is in Error. An empty
        /// queue also gives true, and any exception is logged and gives false.
        /// </summary>
        private bool CheckDownloadErrors()
        {
            try
            {
                if (State != OperationState.Error)
                {
                    bool error = true;
                    for (int i = 0; i < _downloadSourceQueue.Count; i++)
                    {
                        if (_downloadSourceQueue[i].State != OperationState.Error)
                        {
                            error = false;
                            break;
                        }
                    }
                    return error;
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("CheckConvertErrors Exception: ", ex);
            }
            return false;
        }

        /// <summary>
        /// Completes a pending cancel. It returns true whenever State is Stopping, even before all
        /// sources are free, so the caller skips its other work. State becomes Stopped only once
        /// allSourcesFree is true.
        /// </summary>
        private bool CheckCancelState(bool allSourcesFree)
        {
            if (State == OperationState.Stopping)
            {
                if (allSourcesFree)
                {
                    State = OperationState.Stopped;
                    _logger.Debug("Converter cancelled");
                    _timer.Stop();

                    // Sources that ended on their own keep their state: Error, a Finished
                    // transfer, or a detection never started. Every other source, including a
                    // Finished detection that never reached download, is marked Stopped.
                    for (int i = 0; i < _downloadSourceQueue.Count; i++)
                    {
                        if (_downloadSourceQueue[i].State != OperationState.Error 
                            && !(_downloadSourceQueue[i].State == OperationState.Finished 
                                && _downloadSourceQueue[i].Operation == OperationType.Download) 
                            && !(_downloadSourceQueue[i].State == OperationState.Finished 
                                && _downloadSourceQueue[i].Operation == OperationType.ExtractAudioThenDownload) 
                            && !(_downloadSourceQueue[i].State == OperationState.Finished 
                                && _downloadSourceQueue[i].Operation == OperationType.ExtractAudio) 
                            && !(_downloadSourceQueue[i].State == OperationState.Inactive 
                                && _downloadSourceQueue[i].Operation == OperationType.Detect))
                        {
                            _downloadSourceQueue[i].State = OperationState.Stopped;
                            Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateRowState, i);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a quality link for each source that did not fail and sums the sizes of MP3
        /// audio-extraction links. It returns false and sets State to Error when the results cannot
        /// go on to download.
        /// </summary>
        private bool ChooseURLsToDownload()
        {
            long size = 0;
            int count = 0;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Error)
                {
                    count++;
                }
                else
                {
                    // Detection results decide this choice, so it runs only after every detection
                    // has ended.
                    _downloadSourceQueue[i].QualityInfo = QualityInfoToDownload(_downloadSourceQueue[i].Track, _convertProperties);
                    if (_convertProperties.Format == "MP3" && _downloadSourceQueue[i].TryExtractAudio)
                    {
                        size += ((AlvaLin.QualityInfo)_downloadSourceQueue[i].QualityInfo.DownloaderQInfo).m_size;
                    }
                    Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateRowState, i);
                }
            }
            // Every source failed, so there is nothing to download.
            if (count == _downloadSourceQueue.Count)
            {
                _timer.Stop();
                State = OperationState.Error;
                return false;
            }
            // With precedence applied, the condition is: some sources failed, and either joining
            // is on for a non-Youtube format or the format is BD or DVD. In those cases one failed
            // source fails the whole run.
            if (count > 0
                && (ConverterCommon.Models.ConvertSettings.JoinSettings.Join && _convertProperties.Format != "Youtube"
                || (_convertProperties.Format == "BD" || _convertProperties.Format == "DVD")))
            {
                _timer.Stop();
                State = OperationState.Error;
                return false;
            }
            // Reports the summed byte size of the audio-extraction links; it is 0 when no source
            // uses that path.
            Mediator.Instance.NotifyColleagues(ViewModelMessage.Downloaded, (long)size);
            return true;
        }

        /// <summary>
        /// Has an effect only from Active. It stops the timer so no new work starts, marks running
        /// sources Pausing, and lets the worker call Pause on the actions.
        /// </summary>
        public override void Pause()
        {
            if (State == OperationState.Active)
            {
                State = OperationState.Pausing;
                _timer.Stop();

                _logger.Debug("Before download pause: " + DateTime.Now);
                for (int i = 0; i < _downloadSourceQueue.Count; i++)
                {
                    if (_downloadSourceQueue[i].State == OperationState.Active)
                    {
                        _downloadSourceQueue[i].State = OperationState.Pausing;
                        // For RTMP links the row percentage is reset to 0 while paused.
                        if (_downloadSourceQueue[i].QualityInfo != null 
                            && ((AlvaLin.QualityInfo)_downloadSourceQueue[i].QualityInfo.DownloaderQInfo).m_protocol == Protocol.eProtocol_RTMP)
                        {
                            _downloadSourceQueue[i].Percent = 0;
                        }
                        Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateRowState, i);
                    }
                }

                // If the worker is still running, it is not started again; its loop reads State on
                // every pass and follows the new value.
                if (_pauseResumeWorker.IsBusy == false)
                {
                    _pauseResumeWorker.RunWorkerAsync();
                }
                _logger.Debug("After download pause: " + DateTime.Now);
            }
        }

        /// <summary>
        /// Has an effect only from Pausing. It marks paused sources Active, lets the worker call
        /// Resume on the actions, and restarts the timer that Pause stopped.
        /// </summary>
        public override void Resume()
        {
            if (State == OperationState.Pausing)
            {
                State = OperationState.Active;
                for (int i = 0; i < _downloadSourceQueue.Count; i++)
                {
                    if (_downloadSourceQueue[i].State == OperationState.Pausing)
                    {
                        _downloadSourceQueue[i].State = OperationState.Active;
                        Mediator.Instance.NotifyColleagues(ViewModelMessage.UpdateRowState, i);
                    }
                }
                if (_pauseResumeWorker.IsBusy == false)
                {
                    _pauseResumeWorker.RunWorkerAsync();
                }

                _timer.Start();
            }
        }

        /// <summary>
        /// Moves an Active, Paused or Pausing run to Stopping and stops the running transfers; the
        /// next timer tick finishes the cancel through CheckCancelState. From any other state it
        /// stops the timer and goes straight to Stopped.
        /// </summary>
        public override void Cancel(object obj = null)
        {
            if (State == OperationState.Active
                    || State == OperationState.Paused
                    || State == OperationState.Pausing)
            {
                // Pause stopped the timer, so it is restarted here; otherwise no tick would reach
                // CheckCancelState and the run would stay in Stopping.
                if (State == OperationState.Pausing)
                {
                    _timer.Start();
                }
                State = OperationState.Stopping;

                // Only sources past detection own a download action; detection rows are left for
                // CheckCancelState to mark Stopped.
                for (int i = 0; i < _downloadSourceQueue.Count; i++)
                {
                    if (_downloadSourceQueue[i].Operation != OperationType.Detect)
                    {
                        if (_downloadSourceQueue[i].State == OperationState.Active
                            || _downloadSourceQueue[i].State == OperationState.Pausing)
                        {
                            if (_downloadSourceQueue[i].Operation == OperationType.Detect)
                            {
                                (_downloadSourceQueue[i].Track as URLTrack).Parser.Cancel();
                                _logger.Info("Track " + i + " cancel detecting");
                                _downloadSourceQueue[i].State = OperationState.Stopped;
                                continue;
                            }
                            _logger.Info("Track " + i + " cancel downloading");
                            ((IPlayable)(IDownloadAction)_downloadSourceQueue[i].Downloader).Stop();
							_logger.Info("Cancel returned");
                        }
                    }
                }
            }
            else
            {
                // Nothing is running, so the cancel is immediate and no tick is needed.
                _timer.Stop();
                State = OperationState.Stopped;
            }
        }

        /// <summary>
        /// Calls Pause or Resume on the action of every non-detect source, depending on State, and
        /// repeats while State is Pausing or Active and at least one such source exists. The loop
        /// ends when State becomes Stopping or Stopped, when State is anything else, or when no
        /// source is past detection.
        /// </summary>
        private void PauseResumeWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            bool retry = true;
            while (retry)
            {
                if (State == OperationState.Stopping)
                {
                    break;
                }
                if (State == OperationState.Stopped)
                {
                    return;
                }
                // retry stays false unless some action was paused or resumed on this pass.
                retry = false;

                for (int i = 0; i < _downloadSourceQueue.Count; i++)
                {
                    if (_downloadSourceQueue[i].Operation != OperationType.Detect)
                    {
                        IDownloadAction action =
                            (IDownloadAction)_downloadSourceQueue[i].Downloader;
                        if (State == OperationState.Pausing)
                        {
                            action.Pause();
                            retry = true;
                        }
                        else
                        {
                            if (State == OperationState.Active)
                            {
                                action.Resume();
                                retry = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a downloader error bit set into a DownloadError. Zero gives None. If bit 128 is
        /// set, the result is TooMuchRedirects regardless of other bits, so 144 gives
        /// TooMuchRedirects. Otherwise, with bit 16 set, only the exact values 17, 18, 19 and 21
        /// map to their specific errors and any other value, such as 20, gives ConnectionError.
        /// Values with neither bit, such as 32, give None.
        /// </summary>
        private static DownloadError DownloadErrorFromUInt(uint error)
        {
            if (error != 0)
            {
                if ((error & 128u) != 0)
                {
                    return DownloadError.TooMuchRedirects;
                }
                if ((error & 16u) != 0)
                {
                    switch (error)
                    {
                        case 17:
                            return DownloadError.ErrorSize;
                        case 19:
                            return DownloadError.ErrorSpeed;
                        case 18:
                            return DownloadError.ErrorHash;
                        case 21:
                            return DownloadError.ErrorFile;
                        default:
                            return DownloadError.ConnectionError;
                    }
                }
            }
            return DownloadError.None;
        }

        /// <summary>
        /// Uses the link's own size when it is known. Otherwise it multiplies duration in seconds
        /// by the video bitrate, so 60 s at 1,000,000 gives 60,000,000. It returns 0 when there is
        /// no size and no video stream.
        /// </summary>
        private long SizeOfFileInBytes(AlvaLin.QualityInfo qInfo, TimeSpan duration)
        {
            if (qInfo.m_size > 0)
            {
                return qInfo.m_size;
            }
            if (qInfo.m_video != null)
            {
                return (long)(duration.TotalSeconds * qInfo.m_video.Bitrate);
            }
            return 0;
        }

        /// <summary>
        /// Picks the link to download for a track. MP3 takes the best audio; other formats take a
        /// video link no wider than HD, moved toward the size limits the format needs. A null track
        /// gives an empty QualityInfo, and a track with no links gives null.
        /// </summary>
        public static AlvaLin.QualityInfo QualityInfoToDownloadStatic(URLTrack track, ISettings cProps)
        {
            if (track == null)
            {
                return new AlvaLin.QualityInfo();
            }
            // Youtube and BD use the HD size as the limit.
            int limitWidth, limitHeight;
            var preset = cProps.LoadPreset();
            switch (cProps.Format)
            {
                case "Youtube":
                case "BD":
                    {
                        limitWidth = ConverterBase.HDWidth;
                        limitHeight = ConverterBase.HDHeight;
                    }
                    break;
                case "DVD":
                    {
                        // DVD limits are the larger of the standard frame size and the
                        // aspect-corrected size, using integer division. For height 576 at 16:9
                        // this gives max(720, 576*16/9=1024) = 1024 by max(576, 720*9/16=405) =
                        // 576, and at 4:3 it gives 768 by 576.
                        switch ((cProps as DVDSettings).VideoFormat.Height)
                        {
                            case 288:
                                limitWidth = Math.Max(352, 288 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
                                limitHeight = Math.Max(288, 352 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
                                break;
                            case 480:
                                limitWidth = Math.Max(720, 480 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
                                limitHeight = Math.Max(480, 720 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
                                break;
                            case 576:
                                limitWidth = Math.Max(720, 576 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
                                limitHeight = Math.Max(576, 720 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
                                break;
                            case 240:
                                limitWidth = Math.Max(352, 240 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
                                limitHeight = Math.Max(240, 352 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
                                break;
                            // An unknown DVD height gives a small 64x36 limit, so nearly any video
                            // link meets it.
                            default:
                                limitWidth = 64;
                                limitHeight = 36;
                                break;
                        }
                    }
                    break;
                // Audio-only output has no size limit; the video branch below is skipped for MP3.
                case "MP3":
                    limitWidth = 0;
                    limitHeight = 0;
                    break;
                // Other formats take their limits from the preset's output size, computed with the
                // HD size as bound.
                default:
                    {
                        OutputPropertiesCalcBase.OutputWidthHeight(preset,
                            ConverterBase.HDWidth, ConverterBase.HDHeight, out limitWidth, out limitHeight);
                    }
                    break;
            }

            AlvaLin.QualityInfo info = null;
            // Only links with a video stream are considered. The first link with a known size sets
            // the starting choice if it fits within HD width, or else becomes a fallback; links
            // before that with unknown size are skipped.
            if (cProps.Format != "MP3")
            {
                AlvaLin.QualityInfo secondBest = null;
                foreach (AlvaLin.QualityInfo link in track.LinkInfo.VideoLink)
                {
                    if (link.m_video != null)
                    {
                        _logger.Debug("Size of file: " + link.m_size);
                        if (info == null)
                        {
                            if (link.m_size > 0)
                            {
                                if (link.m_video.Width <= ConverterBase.HDWidth)
                                {
                                    info = link;
                                }
                                else
                                {
                                    secondBest = link;
                                }
                            }
                            continue;
                        }
                        _logger.Debug("Size = " + link.m_video.Width + "x" + link.m_video.Height);
                        // Once a choice exists, links wider than HD are never taken.
                        if (link.m_video.Width > ConverterBase.HDWidth)
                        {
                            continue;
                        }
                        // A wider link replaces the choice only while the choice is below the
                        // limit in width or height, so the choice grows toward the limit and stops
                        // once it reaches it.
                        if (link.m_video.Width > info.m_video.Width)
                        {
                            if (info.m_video.Width < limitWidth || info.m_video.Height < limitHeight)
                            {
                                info = link;
                            }
                            continue;
                        }
                        // A link no wider than the choice replaces it whenever it still meets both
                        // limits. With limits 1024x576 and the choice at 1280x720, a later 854x480
                        // is ignored and a later 1024x576 is taken.
                        if (link.m_video.Width >= limitWidth && link.m_video.Height >= limitHeight)
                        {
                            info = link;
                        }
                    }
                }
                // An over-HD link is used only when no link within HD width had a known size.
                if (secondBest != null && info == null)
                {
                    info = secondBest;
                }
            }
            else
            {
                // For MP3, the link with the highest audio bitrate wins. On equal bitrate a later
                // link replaces the choice only if it has one specific codec ID and format type;
                // otherwise the earlier link stays.
                foreach (AlvaLin.QualityInfo link in track.LinkInfo.VideoLink)
                {
                    if (link.m_audio != null)
                    {
                        _logger.Debug("Audio codec " + link.m_audio.CodecID);
                        _logger.Debug("Audio bitrate " + link.m_audio.Bitrate);
                        if (info == null)
                        {
                            info = link;
                            continue;
                        }
                        if (link.m_audio.Bitrate > info.m_audio.Bitrate)
                        {
                            info = link;
                            continue;
                        }
                        if (link.m_audio.Bitrate == info.m_audio.Bitrate
                            && (int)link.m_audio.CodecID == 0x15002
                            && (int)link.m_formatType == 2)
                        {
                            info = link;
                        }
                    }
                }
            }

            // If no rule picked a link, the first link is used, whatever its streams.
            if (info == null)
            {
                if (track.LinkInfo.VideoLink.Count > 0)
                {
                    info = track.LinkInfo.VideoLink[0];
                }
            }

            if (info != null)
            {
                if (info.m_video != null)
                {
                    _logger.Debug("Chosen size = " + info.m_video.Width + "x" + info.m_video.Height);
                }
                if (info.m_audio != null)
                {
                    _logger.Debug("Chosen audio codec = " + info.m_audio.CodecID);
                    _logger.Debug("Chosen audio bitrate = " + info.m_audio.Bitrate);
                }
            }
            return info;
        }

        /// <summary>
        /// Non-URLTrack tracks get an empty QualityInfo; URLTrack choices are converted by
        /// DownloadQInfoToQualityInfo.
        /// </summary>
        public override ConverterCommon.Models.QualityInfo QualityInfoToDownload(URLTrackBase track, ISettings cProps)
        {
            if (!(track is URLTrack))
            {
                return new ConverterCommon.Models.QualityInfo();
            }
            return DownloadQInfoToQualityInfo(QualityInfoToDownloadStatic(track as URLTrack, cProps));
        }

        /// <summary>
        /// Shows one dialog for the run, checking the parser error before the downloader error and
        /// falling back to a general download-error dialog.
        /// </summary>
        public override void ShowErrorMessage()
        {
            _logger.Info("ParserError: " + _lastParserError + "  DownloaderError: " + _lastDownloaderError);
            // A connection problem during detection always gives the connection dialog; NoLinks
            // gives the no-video dialog only when the run had a single track, and with more tracks
            // it falls through.
            switch (_lastParserError)
            {
                case ParsingResult.InternetProblems:
                    DravotoDialog.Show(
                            QuavaLia.MsgTitleConnectionError,
                            QuavaLia.MsgTextConnectionError);
                    return;
                case ParsingResult.NoLinks:
                    if (Tracks.Count == 1)
                    {
                        DravotoDialog.Show(
                            QuavaLia.MsgTitleNoVideo,
                            QuavaLia.MsgTextNoVideo);
                        return;
                    }
                    break;
            }

            // A hash error is shown as no video only for a single track; too many redirects is
            // shown as a connection error.
            switch (_lastDownloaderError)
            {
                case DownloadError.ErrorHash:
                    if (Tracks.Count == 1)
                    {
                        DravotoDialog.Show(
                            QuavaLia.MsgTitleNoVideo,
                            QuavaLia.MsgTextNoVideo);
                        return;
                    }
                    break;
                case DownloadError.TooMuchRedirects:
                    DravotoDialog.Show(
                            QuavaLia.MsgTitleConnectionError,
                            QuavaLia.MsgTextConnectionError);
                    return;
            }
            // Reached for every other combination, including NoLinks or ErrorHash with more than
            // one track.
            DravotoDialog.Show(
                    QuavaLia.MsgTitleDownloadingError,
                    MiroVia.MsgTextDownloadError);
        }
    }
}
