/*
 * Downloads a batch of URL tracks in two phases, both driven by one 250 ms DispatcherTimer. In the
 * detection phase, sources are marked for parsing and polled until every parser has completed. In
 * the download phase, a quality variant is picked for each source and up to five download actions
 * run at once. Both phases share _downloadSourceQueue, whose per-source State and Operation pairs
 * form a small state machine that each tick reads and advances. Init must run before Download,
 * because only Init attaches the first tick handler. Pause, Resume and Cancel change State and
 * leave the rest to a background worker or the next tick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.DravotoDialogs;
using ConverterCommon;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using DownloaderCommon;
using DownloaderCommon.Actions;
using DownloaderCommon.Errors;
using DownloaderCommon.ErrorHandlers;
using AlvaLin;
using WelroTo;
using FMMediaSourceLib;
using NLog;
using Monetization;
using Toggling;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.DownloadURL
{
    public partial class Downloader : DownloaderBase
    {
        private static readonly Logger _logger;
        /// <summary>
        /// Returns the live list rather than a copy, so callers see every State, Operation and
        /// Percent change made by the timer ticks.
        /// </summary>
        public override List<DownloadSource> DownloadSourceQueue { get { return _downloadSourceQueue; } }

        static Downloader()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }


        /// <summary>
        /// The timer built here has no Tick handler yet; Init replaces it with one wired to
        /// CheckDetectStatus, so Download does nothing per tick unless Init ran first.
        /// </summary>
        public Downloader(SettingsBase cProps, IOptions options, ApplicationSettings applicationSettings, IAnalytics analytics) : base(cProps)
        {
            _convertProperties = cProps;
            _options = options;
            _applicationSettings = applicationSettings;
            _analytics = analytics;

            _downloadSourceQueue = new List<DownloadSource>();
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250) };
            _pauseResumeWorker = new BackgroundWorker();
            // The worker body loops, calling Pause or Resume on the download actions for as long
            // as State stays Pausing or Processing.
            _pauseResumeWorker.DoWork += PauseResumeWorkerDoWork;

            // Any colleague that posts CancelConverting reaches Cancel through this registration,
            // with the message payload as the unused argument.
            Mediator.Instance.Register(Cancel, ViewModelMessage.CancelConverting);
        }

        /// <summary>
        /// Resets per-run state before a new Download: the queue, track index, summed duration and
        /// progress. Also sets State back to Default, which Cancel treats as inactive and answers
        /// by going straight to Cancelled.
        /// </summary>
        public override void Init()
        {
            State = OperationState.Default;
            _progress = 0;

            _downloadSourceQueue.Clear();
            _currentTrackIndex = -1;
            _totalDuration = 0;
            // A fresh timer is built on each call and gets CheckDetectStatus as its handler. The
            // detection phase later swaps that handler for CheckDownloadStatus on this same
            // instance.
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250) };
            _timer.Tick += CheckDetectStatus;

            // Restores the shared global settings to their defaults before a run; whatever reads
            // them lies outside this class.
            AssignGlobalSettings.SetDefaultGlobalSettings();
        }

        /// <summary>
        /// Later reads of _convertProperties see the new settings: format checks and quality
        /// selection in ChooseURLsToDownload. Names of sources already in the queue are not
        /// rebuilt.
        /// </summary>
        public override void UpdateSettings(ISettings settings)
        {
            _convertProperties = settings;
        }

        /// <summary>
        /// Builds one DownloadSource per track, in track order, so queue index i matches Tracks[i];
        /// views are told about sources by that index. Each source starts as Default/Detect. Its
        /// first quality pick is stored at once and chosen again in ChooseURLsToDownload after
        /// detection.
        /// </summary>
        private void CreateDownloadSourceQueue()
        {
            _downloadSourceQueue.Clear();
            foreach (var track in Tracks)
            {
                // The hard cast means every track passed to Download must be a URLTrack, even
                // though QualityInfoToDownload itself tolerates other URLTrackBase types.
                var urlTrack = (URLTrack) track;
                var s = new DownloadSource(_options);

                if (_convertProperties is ConverterCommon.Models.ConvertSettings.ConvertSettings)
                {
                    // With full ConvertSettings the name gets the preset's file extension, e.g.
                    // title "Clip" and extension "mp4" give "Clip.mp4"; other settings types keep
                    // the bare title.
                    s.Name = urlTrack.Title + "." + (_convertProperties as ConverterCommon.Models.ConvertSettings.ConvertSettings).Preset.FormatFile.Extension;
                }
                else
                {
                    s.Name = urlTrack.Title;
                }

                s.State = OperationState.Default;
                s.Operation = OperationType.Detect;
                s.Track = urlTrack;
                // Starts with the direct video download route; the MP3 temp-file extraction route
                // in DownloadTrack is taken only if this flag is later true.
                s.TryExtractAudio = false;
                
                // The summed duration is the divisor of the weighted progress in UpdateProgress;
                // sources with no duration add nothing here.
                _totalDuration += s.Duration;

                var qInfo = QualityInfoToDownload(s.Track, _convertProperties);
                s.QualityInfo = qInfo;
                _downloadSourceQueue.Add(s);
                // The source stays in the queue even when no variant or stream was found; only the
                // start analytics event is skipped.
                if (qInfo == null || qInfo.Audio == null && qInfo.Video == null)
                {
                    continue;
                }
                var chosenQInfo = (AlvaLin.QualityInfo) s.QualityInfo.DownloaderQInfo;

                // Reports the chosen variant's container type, duration, frame size and byte size;
                // a missing video stream reports 0x0.
                _analytics.HandleEvent(new FvcStartVideoDownloadEvent(chosenQInfo?.m_formatType.ToString() ?? "", s.Duration.ToString(), s.QualityInfo.Video?.Width ?? 0,
                    s.QualityInfo.Video?.Height ?? 0, chosenQInfo?.m_size ?? 0 ,  chosenQInfo.UseDash, chosenQInfo.HlsInfo!=null));
            }
        }

        /// <summary>
        /// Empty input finishes at once with State Finished and never starts the timer. Otherwise
        /// the queue is built and detection begins. The method returns true on both paths; failures
        /// surface later through State.
        /// </summary>
        public override bool Download(List<URLTrackBase> tracks)
        {
            Tracks = tracks;

            _currentTrackIndex = -1;

            if (tracks.Count > 0)
            {
                State = OperationState.Processing;
            }
            else
            {
                State = OperationState.Finished;
                return true;
            }

            CreateDownloadSourceQueue();
            // Running the first check by hand starts up to five detections at once instead of
            // after the first 250 ms interval.
            CheckDetectStatus(null, null);
            _timer.Start();

            return true;
        }

        /// <summary>
        /// Claims the first source still waiting for detection (Default/Detect) by moving it to
        /// Processing and announcing its index through SourceStateChanged. No parser is started in
        /// this method. CheckDetectStatus later polls the track's Parser for completion, and does
        /// nothing when no source is waiting.
        /// </summary>
        private void DetectTrack()
        {
            _logger.Info("DetectTrack");
            int trackIndex = -1;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Default && _downloadSourceQueue[i].Operation == OperationType.Detect)
                {
                    trackIndex = i;
                    break;
                }
            }

            if (trackIndex == -1)
            {
                return;
            }

            _downloadSourceQueue[trackIndex].Operation = OperationType.Detect;
            _downloadSourceQueue[trackIndex].State = OperationState.Processing;
            _logger.Info("Track index = " + trackIndex);
            Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, trackIndex);
        }

        /// <summary>
        /// Claims the first eligible source and starts a download action for it. A source is
        /// eligible when it is Default with a download-type operation, or Finished with Detect,
        /// meaning it is detected but not yet downloaded. The scan goes in queue order, so sources
        /// download in track order. When none is eligible the method returns and callers may call
        /// it freely.
        /// </summary>
        private void DownloadTrack()
        {
            _logger.Debug("DownloadTrack");
            int trackIndex = -1;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                var s = _downloadSourceQueue[i];
                if (s.State == OperationState.Default && s.Operation == OperationType.Download || 
                    s.State == OperationState.Default && s.Operation == OperationType.DownloadAndExtractAudio || 
                    s.State == OperationState.Default && s.Operation == OperationType.ExtractAudio || 
                    s.State == OperationState.Finished && s.Operation == OperationType.Detect)
                {
                    trackIndex = i;
                    break;
                }
            }

            if (trackIndex == -1)
            {
                return;
            }


            // The hard cast expects the quality info chosen by ChooseURLsToDownload to wrap an
            // AlvaLin.QualityInfo.
            AlvaLin.QualityInfo chosenQInfo = (AlvaLin.QualityInfo) _downloadSourceQueue[trackIndex].QualityInfo.DownloaderQInfo;

            var smi = (_downloadSourceQueue[trackIndex].Track as URLTrack).LinkInfo;

            // MP3 output with extraction requested downloads the chosen variant to TempPath.
            // CheckDownloadStatus then pulls the audio from that temp file into OutputPath.
            if (_convertProperties.Format == "MP3" && _downloadSourceQueue[trackIndex].TryExtractAudio)
            {
                // The visitor builds the download action that fits the variant's kind; the variant
                // picks it by calling Visit, and the result is read from DownloadAction
                // afterwards.
                QualityInfoActionCreator visitor = new QualityInfoActionCreator(smi, new DownloaderErrorHandler(), false,
                    default,  _downloadSourceQueue[trackIndex].TempPath, new MediaPathCreator("MiroViaTemp"), _applicationSettings.SegmentsCount,
                    new SimpleFileOperations());
                chosenQInfo.Visit(visitor);
                _downloadSourceQueue[trackIndex].Downloader = visitor.DownloadAction;
                ((IPlayable) visitor.DownloadAction).Start(null);

                // Marks this source as being on the temp-file route; UpdateProgress scales its
                // progress into the first ExtractAudioPercent points.
                _downloadSourceQueue[trackIndex].Operation = OperationType.DownloadAndExtractAudio;
                _logger.Info("Try download audio " + Path.GetFileName(_downloadSourceQueue[trackIndex].TempPath));
            }
            else
            {
                QualityInfoActionCreator visitor = new QualityInfoActionCreator(smi, new DownloaderErrorHandler(), false,
                    default, _downloadSourceQueue[trackIndex].OutputPath, new MediaPathCreator("MiroViaTemp"), _applicationSettings.SegmentsCount,
                    new SimpleFileOperations());
                chosenQInfo.Visit(visitor);
                // A source reset to Default/DownloadAndExtractAudio by the failed-extraction
                // fallback comes back here as ExtractAudio and downloads straight to OutputPath.
                // Any other source becomes a plain Download.
                _downloadSourceQueue[trackIndex].Operation = _downloadSourceQueue[trackIndex].Operation == OperationType.DownloadAndExtractAudio ? 
                    OperationType.ExtractAudio : OperationType.Download;
                _downloadSourceQueue[trackIndex].Downloader = visitor.DownloadAction;
                ((IPlayable) visitor.DownloadAction).Start(null);

                _logger.Info("Download video " + Path.GetFileName(_downloadSourceQueue[trackIndex].OutputPath));
            }
            // Processing with a download-type operation is what CheckDownloadStatus counts as an
            // active slot and polls for completion.
            _downloadSourceQueue[trackIndex].State = OperationState.Processing;
        }

        /// <summary>
        /// Recomputes every source's Percent and the overall _progress, then fires TrackProgress
        /// for each running or pausing source. It returns true when every source is idle: never
        /// started, detected, terminal, cancelled, or running with an action already in a terminal
        /// state. CheckCancelState uses that flag to decide when cancelling is complete.
        /// </summary>
        private bool UpdateProgress()
        {
            _logger.Debug("UpdateProgress");
            double newProgress = 0;
            long currentProgress = 0;
            int finishedSources = 0;
            // Only logs the condition; the clamp further down keeps _progress within 0..100.
            if (_progress > 100)
            {
                _logger.Debug("too big progress");
            }

            List<int> emittingIndexes = new List<int>();
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                IDownloadAction downloadAction = (IDownloadAction)_downloadSourceQueue[i].Downloader;
                switch (_downloadSourceQueue[i].State)
                {
                    // A Default source has no running work, so it counts as idle and adds nothing
                    // to the total.
                    case OperationState.Default:
                        _downloadSourceQueue[i].Percent = 0;
                        finishedSources++;
                        break;

                    case OperationState.Processing:
                    case OperationState.Pausing:
                        switch (_downloadSourceQueue[i].Operation)
                        {
                            case OperationType.Download:
                                _logger.Debug(downloadAction.State.ToString());
                                if (downloadAction.Error != null)
                                {
                                    if ((downloadAction.Error.Error & (uint)DownloaderError.ErrorStream) != 0)
                                    {
                                        _logger.Info(downloadAction.Error);
                                    }
                                    if ((downloadAction.Error.Error & (uint)DownloaderError.ErrorDownloadSegment) != 0)
                                    {
                                        _logger.Info(downloadAction.Error);
                                    }
                                    if ((downloadAction.Error.Error & (uint)DownloaderError.ErrorInternetConnection) != 0)
                                    {
                                        _logger.Info(downloadAction.Error);
                                    }
                                }

                                // Initialized and Stopped are treated like Finished and Error: the
                                // action is not running, so the source is idle and shown as
                                // complete.
                                if (downloadAction.State == DownloaderCommon.State.Error ||
                                        downloadAction.State == DownloaderCommon.State.Finished ||
                                        downloadAction.State == DownloaderCommon.State.Initialized ||
                                        downloadAction.State == DownloaderCommon.State.Stopped)
                                {
                                    finishedSources++;
                                    currentProgress = 100;
                                }
                                else
                                {
                                    try
                                    {
                                        // Maps raw progress 0..100 onto 1..100 with integer
                                        // division: 0 gives 1, 50 gives 49+1 = 50, and 100 gives
                                        // 99+1 = 100. A started download therefore never shows 0.
                                        currentProgress = ((long)downloadAction.Progress * 99 / 100) + 1;
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.InfoException(_downloadSourceQueue[i].State.ToString(), ex);
                                    }
                                }
                                break;
                            case OperationType.DownloadAndExtractAudio:
                                // On the temp-file route the download fills only the first
                                // ExtractAudioPercent points. For example, raw progress 50 gives
                                // half of ExtractAudioPercent, and a finished action jumps to
                                // ExtractAudioPercent.
                                currentProgress = (long)downloadAction.Progress;
                                _logger.Debug(downloadAction.State.ToString());
                                if (downloadAction.Error != null &&
                                        (downloadAction.Error.Error & (uint)DownloaderError.ErrorStream) != 0)
                                {
                                    _logger.Info(downloadAction.Error);
                                }

                                if (downloadAction.State == DownloaderCommon.State.Error ||
                                        downloadAction.State == DownloaderCommon.State.Finished ||
                                        downloadAction.State == DownloaderCommon.State.Initialized ||
                                        downloadAction.State == DownloaderCommon.State.Stopped)
                                {
                                    finishedSources++;
                                    currentProgress = ExtractAudioPercent;
                                }
                                else
                                {
                                    currentProgress = currentProgress * ExtractAudioPercent / 100;
                                }
                                break;
                            case OperationType.ExtractAudio:
                                // An ExtractAudio source adds a tenth of its raw progress on top
                                // of ExtractAudioPercent, e.g. raw 50 adds 50*10/100 = 5 points,
                                // until the action ends and it jumps to 100.
                                currentProgress = (long)downloadAction.Progress;
                                _logger.Info(downloadAction.State.ToString());
                                if (downloadAction.Error != null &&
                                    (downloadAction.Error.Error & (uint)DownloaderError.ErrorStream) != 0)
                                {
                                    _logger.Info(downloadAction.Error);
                                }

                                if (downloadAction.State == DownloaderCommon.State.Error ||
                                        downloadAction.State == DownloaderCommon.State.Finished ||
                                        downloadAction.State == DownloaderCommon.State.Initialized ||
                                        downloadAction.State == DownloaderCommon.State.Stopped)
                                {
                                    finishedSources++;
                                    currentProgress = 100;
                                }
                                else
                                {
                                    currentProgress = ExtractAudioPercent + (currentProgress * 10 / 100);
                                }
                                break;
                            case OperationType.Detect:
                                currentProgress = 0;
                                // A detecting source shows 0 percent, but counts as idle once its
                                // parser reports completion.
                                if (((URLTrack) _downloadSourceQueue[i].Track).Parser.IsCompleted)
                                {
                                    finishedSources++;
                                }
                                break;
                        }
                        _downloadSourceQueue[i].Percent = currentProgress;
                        // A source with a known duration is weighted by it. One without a duration
                        // adds its bare percent, which still gets divided by the summed duration
                        // later.
                        if (_downloadSourceQueue[i].Duration > 0)
                        {
                            newProgress += _downloadSourceQueue[i].Duration * currentProgress;
                        }
                        else
                        {
                            newProgress += currentProgress;
                        }
                        emittingIndexes.Add(i);
                        break;

                    // Terminal sources count as idle. A finished or failed detection shows 1
                    // percent, a finished or failed download shows 100.
                    case OperationState.Finished:
                    case OperationState.Error:
                        finishedSources++;

                        switch (_downloadSourceQueue[i].Operation)
                        {
                            case OperationType.Detect:
                                currentProgress = 1;
                                break;
                            case OperationType.Download:
                            case OperationType.ExtractAudio:
                            case OperationType.DownloadAndExtractAudio:
                                currentProgress = 100;
                                break;
                        }
                        _downloadSourceQueue[i].Percent = Math.Min(currentProgress, 100);
                        if (_downloadSourceQueue[i].Duration > 0)
                        {
                            newProgress += _downloadSourceQueue[i].Duration * currentProgress;
                        }
                        else
                        {
                            newProgress += currentProgress;
                        }
                        break;
                    // Cancelled sources count as idle but add nothing, so a cancelled batch's
                    // progress can stay below 100.
                    case OperationState.Cancelled:
                        finishedSources++;
                        break;
                }
            }

            // Duration-weighted mean: two sources of 60 and 30 seconds at 100 and 40 percent give
            // (6000 + 1200) / 90 = 80. With no known duration the total is forced to 100.
            if (_totalDuration > 0)
            {
                newProgress /= _totalDuration;
            }
            else
            {
                newProgress = 100;
            }
            _progress = Math.Max(0, Math.Min(newProgress, 100));
            foreach (var index in emittingIndexes)
            {
                Mediator.Instance.NotifyColleagues(ViewModelMessage.TrackProgress, index);
            }
            _logger.Debug("UpdateProgress: " + _progress);
            // True only when every source in the queue was counted as idle above.
            return finishedSources == _downloadSourceQueue.Count;
        }


        /// <summary>
        /// Tick handler for the detection phase. It first launches up to five detections, then on
        /// later ticks settles each completed parser as Finished or Error and starts the next
        /// waiting detection, so about five run at once. Once every source is Finished or Error it
        /// unhooks itself and, if ChooseURLsToDownload agrees, switches the timer to
        /// CheckDownloadStatus.
        /// </summary>
        private void CheckDetectStatus(object obj, EventArgs e)
        {
            _logger.Debug("CheckDetectStatus");
            if (_downloadSourceQueue.Count == 0)
            {
                return;
            }
            // A first source still waiting marks the very first tick; DetectTrack is called min(5,
            // count) times, each claiming the next waiting source, e.g. a queue of 3 starts all 3.
            if (_downloadSourceQueue[0].State == OperationState.Default && _downloadSourceQueue[0].Operation == OperationType.Detect)
            {
                for (int i = 0; i < Math.Min(5, _downloadSourceQueue.Count); i++)
                {
                    DetectTrack();
                }
                return;
            }
            
            // Progress is refreshed before the cancel check so the idle flag reflects this tick.
            // While cancelling, the rest of the tick is skipped.
            bool allSourcesFree = UpdateProgress();
            if (CheckCancelState(allSourcesFree))
            {
                return;
            }
            var detectedTracks = 0;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                switch (_downloadSourceQueue[i].State)
                {
                    case OperationState.Processing:
                        if (((URLTrack) _downloadSourceQueue[i].Track).Parser.IsCompleted)
                        {
                            MediaSiteParser.ParsingResult result = ((URLTrack) _downloadSourceQueue[i].Track).Parser.LastError;
                            if (result == MediaSiteParser.ParsingResult.Success)
                            {
                                _downloadSourceQueue[i].State = OperationState.Finished;

                                // A successful parse counts as containing video only when the
                                // parser finished in its FFmpegDetect operation; any other
                                // successful operation is recorded as having no video.
                                if (((URLTrack) _downloadSourceQueue[i].Track).Parser.Operation== MediaSiteParser.OperationType.FFmpegDetect)
                                {
                                    _downloadSourceQueue[i].Track.DetectResult = URLTrackBase.DetectResultType.ContainsVideo;
                                }
                                else
                                {
                                    _downloadSourceQueue[i].Track.DetectResult = URLTrackBase.DetectResultType.ContainsNoVideo;
                                }
                            }
                            else
                            {
                                // A failed parse keeps only the most recent parser error for
                                // ShowErrorMessage. The whole operation becomes Error only when
                                // every source in the queue has failed.
                                _downloadSourceQueue[i].Track.DetectResult = URLTrackBase.DetectResultType.ContainsNoVideo;

                                _logger.Error("Detect error: Track " + _downloadSourceQueue[i].Name + " detected with error " + result);
                                _lastParserError = result;
                                _downloadSourceQueue[i].State = OperationState.Error;
                                if (CheckDownloadErrors())
                                {
                                    State = OperationState.Error;
                                }
                                Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, i);
                            }
                            detectedTracks++;
                            // Each settled detection starts the next waiting one, which keeps the
                            // number of parallel detections steady.
                            DetectTrack();
                        }
                        break;
                    case OperationState.Finished:
                    case OperationState.Error:
                        detectedTracks++;
                        break;
                }
            }
            // Detection is over when every source is Finished or Error. The handler is removed
            // even when ChooseURLsToDownload stops the run, so no further ticks reach this method.
            if (detectedTracks == _downloadSourceQueue.Count)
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
        /// Tick handler for the download phase. It refreshes progress, stops early while
        /// cancelling, and polls each active download. It settles finished ones as Finished or
        /// Error, starting a replacement for each, then tops the active count back up to five. The
        /// run ends when every source is Finished or Error.
        /// </summary>
        private void CheckDownloadStatus(object obj, EventArgs e)
        {
            _logger.Debug("CheckDownloadStatus");
            bool allSourcesFree = UpdateProgress();
            if (CheckCancelState(allSourcesFree))
            {
                return;
            }

            int currentDownloadActions = 0;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Processing)
                {
                    switch (_downloadSourceQueue[i].Operation)
                    {
                        case OperationType.Download:
                        case OperationType.ExtractAudio:
                        case OperationType.DownloadAndExtractAudio:
                            currentDownloadActions++;
                            // currentDownloadActions counts downloads that were active at the
                            // start of this tick, including ones that settle during it.
                            DownloaderCommon.State downloadState = ((IDownloadAction)_downloadSourceQueue[i].Downloader).State;

                            // On the MP3 temp-file route, an action ending in Error gets special
                            // handling. If its error code maps to NoError, the audio track is
                            // extracted from the temp file into OutputPath here.
                            if (downloadState == DownloaderCommon.State.Error && _convertProperties.Format == "MP3" && _downloadSourceQueue[i].TryExtractAudio)
                            {
                                var extractError = DownloadErrorFromUInt(((IDownloadAction)_downloadSourceQueue[i].Downloader).Error.Error);
                                if (extractError == DownloadError.NoError)
                                {
                                    _logger.Info("Try extract audio to " + Path.GetFileName(_downloadSourceQueue[i].OutputPath));
                                    MediaSourceFile mediaSource = new MediaSourceFile();

                                    // Extracts the first audio track using the codec of the chosen
                                    // variant, and maps the extractor's result code through the
                                    // same table as download errors.
                                    extractError = DownloadErrorFromUInt(TrackDownloaderLib.AudioExtractor.ExtractAudioTrack(
                                        _downloadSourceQueue[i].TempPath, _downloadSourceQueue[i].OutputPath,
                                        new TrackDownloadInfo
                                        {
                                            TrackType = FM_TrackType.FM_TRACK_AUDIO,
                                            TrackNumber = 0
                                        }, ((AlvaLin.QualityInfo) _downloadSourceQueue[i].QualityInfo.DownloaderQInfo).m_audio.CodecID, mediaSource));
                                }

                                // Success and internet problems leave downloadState as Error, so
                                // the settling block below decides the outcome. For success that
                                // rests on whether OutputPath now exists.
                                switch (extractError)
                                {
                                    case DownloadError.NoError:
                                        _logger.Info("Audio extract success");
                                        break;
                                    case DownloadError.InternetProblems:
                                        _logger.Info("Audio extract internet problems");
                                        break;
                                    // Any other extraction failure falls back to the direct route:
                                    // the source is reset to Default/DownloadAndExtractAudio and
                                    // DownloadTrack is called, which moves it to ExtractAudio.
                                    // Forcing downloadState to Working keeps the settling block
                                    // from closing this source in the same tick.
                                    default:
                                        _logger.Info("Audio extract error " + extractError + ". Try download video");
                                        _downloadSourceQueue[i].TryExtractAudio = false;
                                        _downloadSourceQueue[i].State = OperationState.Default;
                                        _downloadSourceQueue[i].Operation = OperationType.DownloadAndExtractAudio;
                                        DownloadTrack();
                                        downloadState = DownloaderCommon.State.Working;
                                        break;
                                }
                            }

                            // Same terminal states as in UpdateProgress; a source reaching one is
                            // settled exactly once, since it then leaves Processing.
                            if (downloadState == DownloaderCommon.State.Error || 
                                downloadState == DownloaderCommon.State.Finished || 
                                downloadState == DownloaderCommon.State.Initialized || 
                                downloadState == DownloaderCommon.State.Stopped)
                            {
                                uint errorNumber = 0;
                                if (((IDownloadAction) _downloadSourceQueue[i].Downloader).Error != null)
                                {
                                    errorNumber = ((IDownloadAction) _downloadSourceQueue[i].Downloader).Error.Error;
                                }
                                DownloadError downloadError = DownloadErrorFromUInt(errorNumber);

                                _logger.Info("Download finished " + Path.GetFileName(_downloadSourceQueue[i].OutputPath));
                                // A clean error code is not trusted alone: a missing output file
                                // is turned into InfoProblem, so the source ends in Error.
                                if (downloadError == DownloadError.NoError && !File.Exists(_downloadSourceQueue[i].OutputPath))
                                {
                                    _logger.Info("Now download error, but output file doesn't exist");
                                    downloadError = DownloadError.InfoProblem;
                                }

                                // Only the most recent download error is kept for
                                // ShowErrorMessage; each failure also sends an analytics event
                                // with the variant's container type.
                                if (downloadError != DownloadError.NoError)
                                {
                                    _logger.Error("Download error " + i + ": Track " + _downloadSourceQueue[i].Name + " downloaded with error " + errorNumber);
                                    _lastDownloaderError = downloadError;
                                    _downloadSourceQueue[i].State = OperationState.Error;
                                    var qInfo = _downloadSourceQueue[i].QualityInfo.DownloaderQInfo as AlvaLin.QualityInfo;
                                    _analytics.HandleEvent(new FvcDownloadingErrorEvent(qInfo?.m_formatType.ToString() ?? ""));
                                }
                                else
                                {
                                    _downloadSourceQueue[i].State = OperationState.Finished;

                                    var chosenQInfo = (AlvaLin.QualityInfo) _downloadSourceQueue[i].QualityInfo.DownloaderQInfo;

                                    _analytics.HandleEvent(new FvcFinishVideoDownloadEvent(chosenQInfo?.m_formatType.ToString() ?? "", _downloadSourceQueue[i].Duration.ToString(),
                                        _downloadSourceQueue[i].QualityInfo.Video?.Width ?? 0, _downloadSourceQueue[i].QualityInfo.Video?.Height ?? 0,
                                        chosenQInfo?.m_size ?? 0 , chosenQInfo.UseDash, chosenQInfo.HlsInfo!=null));
                                }
                                // Views get both the state change and the finished-download notice
                                // for this index, and the freed slot is refilled right away.
                                Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, i);
                                Mediator.Instance.NotifyColleagues(ViewModelMessage.TrackFinishedDownload, i);
                                DownloadTrack();
                            }
                            break;
                    }
                }
            }

            // Tops up to five active downloads, e.g. three counted active means two more
            // DownloadTrack calls. Calls with nothing eligible return at once.
            for (int i = currentDownloadActions; i < 5; i++)
            {
                DownloadTrack();
            }

            int finishedSources = 0;
            int errorSources = 0;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                switch (_downloadSourceQueue[i].State)
                {
                    case OperationState.Finished:
                        finishedSources++;
                        break;
                    case OperationState.Error:
                        errorSources++;
                        break;
                }
            }
            // The batch ends when nothing remains pending. It reports Error only when every source
            // failed; a mix of successes and failures still ends as Finished.
            if (finishedSources + errorSources == _downloadSourceQueue.Count)
            {
                _timer.Stop();
                _progress = 100;
                if (errorSources == _downloadSourceQueue.Count)
                {
                    State = OperationState.Error;
                }
                else
                {
                    State = OperationState.Finished;
                }

                // The playlist summary event is sent only when that build toggle is on and at
                // least one source came from a playlist; it gives the total count and the
                // successful count.
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    if (_downloadSourceQueue.Any(t => t.Track.IsPlaylistTrack))
                    {
                        _analytics.HandleEvent(new FvcFinishPlaylistDownloadEvent(_downloadSourceQueue.Count, finishedSources));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when State is not already Error and every source in the queue is
        /// Error. The caller therefore switches to Error once, on the first tick where that holds.
        /// Any exception is logged and treated as false.
        /// </summary>
        private bool CheckDownloadErrors()
        {
            try
            {
                if (State != OperationState.Error)
                {
                    bool allTracksCompleted = true;
                    for (int i = 0; i < _downloadSourceQueue.Count; i++)
                    {
                        if (_downloadSourceQueue[i].State != OperationState.Error)
                        {
                            allTracksCompleted = false;
                            break;
                        }
                    }
                    return allTracksCompleted;
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("CheckConvertErrors Exception: ", e);
            }

            return false;
        }

        /// <summary>
        /// Returns true for the whole time State is Cancelling, so both tick handlers skip their
        /// normal work. Only once UpdateProgress reports every source idle does it move to
        /// Cancelled and stop the timer.
        /// </summary>
        private bool CheckCancelState(bool allSourcesFree)
        {
            if (State == OperationState.Cancelling)
            {
                if (allSourcesFree)
                {
                    State = OperationState.Cancelled;
                    _logger.Debug("Converter cancelled");

                    _timer.Stop();
                    for (int i = 0; i < _downloadSourceQueue.Count; i++)
                    {
                        // Sources left as they are: failed ones, finished downloads of every kind,
                        // and detections that never started. Everything else becomes Cancelled and
                        // is announced, including detected-but-not-downloaded and pending download
                        // sources.
                        if (_downloadSourceQueue[i].State != OperationState.Error && 
                            !(_downloadSourceQueue[i].State == OperationState.Finished && _downloadSourceQueue[i].Operation == OperationType.Download) &&
                            !(_downloadSourceQueue[i].State == OperationState.Finished && _downloadSourceQueue[i].Operation == OperationType.ExtractAudio) && 
                            !(_downloadSourceQueue[i].State == OperationState.Finished && _downloadSourceQueue[i].Operation == OperationType.DownloadAndExtractAudio) &&
                            !(_downloadSourceQueue[i].State == OperationState.Default && _downloadSourceQueue[i].Operation == OperationType.Detect))
                        {
                            _downloadSourceQueue[i].State = OperationState.Cancelled;
                            Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, i);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once after detection: picks the final variant for every source that detected
        /// without error and sums the byte size of MP3 temp-file downloads. Returns false and sets
        /// Error when the batch cannot continue, which keeps the timer from entering the download
        /// phase.
        /// </summary>
        bool ChooseURLsToDownload()
        {
            long fullFilesSize = 0;

            int brokenTrackCount = 0;

            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Error)
                {
                    brokenTrackCount++;
                }
                else
                {
                    // The variant is chosen again now that detection has filled in the track's
                    // link list.
                    _downloadSourceQueue[i].QualityInfo = QualityInfoToDownload(_downloadSourceQueue[i].Track, _convertProperties);

                    if (_convertProperties.Format == "MP3" && _downloadSourceQueue[i].TryExtractAudio)
                    {
                        fullFilesSize += ((AlvaLin.QualityInfo) _downloadSourceQueue[i].QualityInfo.DownloaderQInfo).m_size;
                    }
                    Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, i);
                }
            }

            // If every source failed detection there is nothing to download.
            if (brokenTrackCount == _downloadSourceQueue.Count)
            {
                _timer.Stop();
                State = OperationState.Error;
                return false;
            }

            // Because && binds before ||, a single broken source stops the run when joining is on
            // and the format is not Youtube, and also for BD or DVD regardless of joining.
            if (brokenTrackCount > 0 && (JoinSettings.Join && _convertProperties.Format != "Youtube" || _convertProperties.Format == "BD" || _convertProperties.Format == "DVD"))
            {
                _timer.Stop();
                State = OperationState.Error;
                return false;
            }

            // The summed size goes to listeners through CheckTrackSize; it stays 0 unless MP3
            // temp-file downloads are planned.
            Mediator.Instance.NotifyColleagues(ViewModelMessage.CheckTrackSize, fullFilesSize);

            return true;
        }

        /// <summary>
        /// Only a Processing run can pause. The timer stops so no tick settles or starts downloads
        /// while paused, and running sources are marked Pausing for the views.
        /// </summary>
        public override void Pause()
        {
            if (State != OperationState.Processing)
            {
                return;
            }
            State = OperationState.Pausing;
            _timer.Stop();

            _logger.Debug("Before download pause: " + DateTime.Now);
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Processing)
                {
                    _downloadSourceQueue[i].State = OperationState.Pausing;
                    // Sources whose variant uses the M3u8 protocol show 0 percent while paused.
                    if (_downloadSourceQueue[i].QualityInfo != null && (_downloadSourceQueue[i].QualityInfo.DownloaderQInfo as AlvaLin.QualityInfo)?.m_protocol == Protocol.M3u8)
                    {
                        _downloadSourceQueue[i].Percent = 0;
                    }

                    Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, i);
                }
            }

            // The actual Pause calls on the download actions happen on the worker thread; a worker
            // still looping from an earlier Resume picks up the new State on its next pass.
            if (!_pauseResumeWorker.IsBusy)
            {
                _pauseResumeWorker.RunWorkerAsync();
            }
            _logger.Debug("After download pause: " + DateTime.Now);
        }

        /// <summary>
        /// Only a paused run can resume. Sources are returned to Processing before the worker and
        /// timer restart, so the first tick polls them as active again.
        /// </summary>
        public override void Resume()
        {
            if (State != OperationState.Pausing)
            {
                return;
            }
            State = OperationState.Processing;
            for (int i = 0; i < _downloadSourceQueue.Count; i++)
            {
                if (_downloadSourceQueue[i].State == OperationState.Pausing)
                {
                    _downloadSourceQueue[i].State = OperationState.Processing;

                    Mediator.Instance.NotifyColleagues(ViewModelMessage.SourceStateChanged, i);
                }
            }

            if (!_pauseResumeWorker.IsBusy)
            {
                _pauseResumeWorker.RunWorkerAsync();
            }

            _timer.Start();
        }

        /// <summary>
        /// Active runs (Processing, SkippedBecauseOfFail or Pausing) move to Cancelling and stop
        /// their download actions. CheckCancelState finishes the move to Cancelled on a later tick
        /// once all sources are idle. Any other State becomes Cancelled at once and the timer
        /// stops.
        /// </summary>
        public override void Cancel(object obj = null)
        {
            if (State == OperationState.Processing || State == OperationState.SkippedBecauseOfFail || State == OperationState.Pausing)
            {
                // A paused run has its timer stopped, so it is restarted here; otherwise no tick
                // would ever reach CheckCancelState.
                if (State == OperationState.Pausing)
                {
                    _timer.Start();
                }
                State = OperationState.Cancelling;
                for (int i = 0; i < _downloadSourceQueue.Count; i++)
                {
                    // Detection sources are skipped here; running detections still count toward
                    // the idle check through their parser completing.
                    if (_downloadSourceQueue[i].Operation != OperationType.Detect)
                    {
                        if (_downloadSourceQueue[i].State == OperationState.Processing || _downloadSourceQueue[i].State == OperationState.Pausing)
                        {
                            if (_downloadSourceQueue[i].Operation == OperationType.Detect)
                            {
                                ((URLTrack)_downloadSourceQueue[i].Track).Parser.Cancel();
                                _logger.Info("Track " + i + " cancel detecting");
                                _downloadSourceQueue[i].State = OperationState.Cancelled;
                            }
                            else
                            {
                                _logger.Info("Track " + i + " cancel downloading");
                                ((IDownloadAction)_downloadSourceQueue[i].Downloader).Stop();
                                _logger.Info("Cancel returned");
                            }
                        }
                    }
                }
            }
            else
            {
                _timer.Stop();
                State = OperationState.Cancelled;
            }
        }

        /// <summary>
        /// Loops on the worker thread, calling Pause or Resume on the download action of each
        /// non-Detect source according to the current State. The loop repeats as long as State
        /// stays Pausing or Processing and at least one such source exists. It exits on Cancelling
        /// or Cancelled, on any other State, or when the queue has no non-Detect source.
        /// </summary>
        private void PauseResumeWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            bool stateChecked = true;
            while (stateChecked)
            {
                if (State == OperationState.Cancelling || State == OperationState.Cancelled)
                {
                    break;
                }
                stateChecked = false;
                for (int i = 0; i < _downloadSourceQueue.Count; i++)
                {
                    if (_downloadSourceQueue[i].Operation != OperationType.Detect)
                    {
                        IDownloadAction downloadAction = (IDownloadAction)_downloadSourceQueue[i].Downloader;

                        if (State == OperationState.Pausing)
                        {
                            downloadAction.Pause();
                            stateChecked = true;
                        }
                        else if (State == OperationState.Processing)
                        {

                            downloadAction.Resume();
                            stateChecked = true;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a raw downloader error code to DownloadError. 0 means NoError. The
        /// internet-connection bit is checked first and wins over everything else. Codes with the
        /// stream bit map by exact value, and unknown stream codes become InfoProblem. A non-zero
        /// code with neither bit also comes back as NoError.
        /// </summary>
        static private DownloadError DownloadErrorFromUInt(uint error)
        {
            if( error != 0)
            {
                if ((error & (ushort)DownloaderError.ErrorInternetConnection) != 0)
                {
                    return DownloadError.InternetProblems;
                }
                else if ((error & (ushort)DownloaderError.ErrorStream) != 0)
                {
                    switch(error)
                    {
                        case (uint)DownloaderError.ErrorStreamNoFreeSpaceOnStorage:
                            return DownloadError.NotEnoughFreeSpace;
                        case (uint)DownloaderError.ErrorStreamSegmentNotFound:
                            return DownloadError.SegmentNotFound;
                        case (uint)DownloaderError.ErrorStreamStreamFileSystemIOError:
                            return DownloadError.SystemError;
                        case (uint)DownloaderError.ErrorStreamStreamIntegrityCheckFail:
                            return DownloadError.IntegrityCheckFail;
                        default:
                            return DownloadError.InfoProblem;
                    }
                }
            }
            return DownloadError.NoError;
        }

        /// <summary>
        /// Prefers the reported byte size. Without one it multiplies duration in seconds by the
        /// video bitrate, e.g. 120 s at 500000 gives 60000000. Audio-only variants with no size
        /// give 0.
        /// </summary>
        private long SizeOfFileInBytes(AlvaLin.QualityInfo qInfo, TimeSpan duration)
        {
            if (qInfo.m_size > 0)
            {
                return qInfo.m_size;
            }
            if (qInfo.m_video != null)
            {
                return (long) (duration.TotalSeconds*qInfo.m_video.Bitrate);
            }
            return 0;
        }

        /// <summary>
        /// Picks which downloadable variant of a track to fetch for the given output format. A null
        /// track yields an empty variant, and a track with no links yields null. Video formats look
        /// for the variant nearest a target frame size, while MP3 looks for the best audio.
        /// </summary>
        static public AlvaLin.QualityInfo QualityInfoToDownloadStatic(URLTrack track, ISettings cProps , bool useCuda)
        {
            int desiredWidth = 0, desiredHeight = 0;

            if (track == null)
            {
                return new AlvaLin.QualityInfo();
            }

            Common.Presets.Preset preset = cProps.LoadPreset();

            // Sets the target frame size. Youtube and BD aim at the HD size, DVD derives it from
            // the disc format, MP3 needs none (0x0), and other formats take it from the preset's
            // output calculation.
            switch (cProps.Format)
            {
                case "Youtube":
                case "BD":
                    desiredWidth = ConverterBase.HDWidth;
                    desiredHeight = ConverterBase.HDHeight;
                    break;
                case "DVD":
                    // Each DVD height pairs with a base width and the frame aspect widens one
                    // side, e.g. height 480 at 16:9 gives width max(720, 480*16/9 = 853) = 853 and
                    // height max(480, 720*9/16 = 405) = 480. Unknown heights fall back to 64x36.
                    switch ((cProps as DVDSettings).VideoFormat.Height)
                    {
                        case 240:
                            desiredWidth = Math.Max(352, 240 * (cProps as DVDSettings).VideoFormat.FrameAspectX /
                               (cProps as DVDSettings).VideoFormat.FrameAspectY);
                            desiredHeight = Math.Max(240, 352 * (cProps as DVDSettings).VideoFormat.FrameAspectY /
                               (cProps as DVDSettings).VideoFormat.FrameAspectX);
                            break;
                        case 288:
                            desiredWidth = Math.Max(352, 288 * (cProps as DVDSettings).VideoFormat.FrameAspectX /
                                (cProps as DVDSettings).VideoFormat.FrameAspectY);
                            desiredHeight = Math.Max(288, 352 * (cProps as DVDSettings).VideoFormat.FrameAspectY /
                                (cProps as DVDSettings).VideoFormat.FrameAspectX);
                            break;
                        case 480:
                            desiredWidth = Math.Max(720, 480 * (cProps as DVDSettings).VideoFormat.FrameAspectX /
                                (cProps as DVDSettings).VideoFormat.FrameAspectY);
                            desiredHeight = Math.Max(480, 720 * (cProps as DVDSettings).VideoFormat.FrameAspectY /
                                (cProps as DVDSettings).VideoFormat.FrameAspectX);
                            break;
                        case 576:
                            desiredWidth = Math.Max(720, 576 * (cProps as DVDSettings).VideoFormat.FrameAspectX /
                                (cProps as DVDSettings).VideoFormat.FrameAspectY);
                            desiredHeight = Math.Max(576, 720 * (cProps as DVDSettings).VideoFormat.FrameAspectY /
                                (cProps as DVDSettings).VideoFormat.FrameAspectX);
                            break;
                        default:
                            desiredWidth = 64;
                            desiredHeight = 36;
                            break;
                    }
                    break;
                case "MP3":
                    desiredWidth = 0; // any video needed
                    desiredHeight = 0;
                    break;
                default:
                    OutputPropertiesCalcBase.OutputWidthHeight(preset, ConverterBase.HDWidth, ConverterBase.HDHeight, ref desiredWidth, ref desiredHeight, useCuda);
                    break;
            }

            AlvaLin.QualityInfo chosenQInfo = null;
            // Video selection. The first pick must have a known size: up to HD width it becomes
            // the choice, wider ones are only kept as a fallback. Later variants up to HD width
            // replace the choice when it is below target and they are wider, or when they still
            // meet the target without being wider. For target 853x480 and variants 640x360,
            // 1280x720, 854x480 (all within HD width), the choice goes 640x360, then 1280x720,
            // then 854x480.
            if (cProps.Format != "MP3")
            {
                AlvaLin.QualityInfo moreThanHDFile = null;
                foreach (var info in track.LinkInfo.VideoLink)
                {
                    if (info.m_video != null)
                    {
                        _logger.Debug("Size of file: " + info.m_size);
                        if (chosenQInfo == null)
                        {
                            if (info.m_size > 0)
                            {
                                if (info.m_video.Width <= ConverterBase.HDWidth)
                                {
                                    chosenQInfo = info;
                                }
                                else
                                {
                                    moreThanHDFile = info;
                                }
                            }
                        }
                        else
                        {
                            _logger.Debug("Size = " + info.m_video.Width + "x" + info.m_video.Height);
                            if (info.m_video.Width <= ConverterBase.HDWidth)
                            {

                                if (info.m_video.Width > chosenQInfo.m_video.Width)
                                {
                                    if (chosenQInfo.m_video.Width < desiredWidth ||
                                        chosenQInfo.m_video.Height < desiredHeight)
                                    {
                                        chosenQInfo = info;
                                    }
                                }
                                else if (info.m_video.Width >= desiredWidth &&
                                         info.m_video.Height >= desiredHeight)
                                {
                                    chosenQInfo = info;
                                }
                            }
                        }
                    }
                }
                // A wider-than-HD variant is used only when no variant within HD width could be
                // picked.
                if (moreThanHDFile != null && chosenQInfo == null)
                {
                    chosenQInfo = moreThanHDFile;
                }
            }
            else
            {
                // When every variant is an HLS stream with combined video and audio, the one with
                // the smallest frame height is taken. An empty link list passes All and yields
                // null.
                if (cProps.Format == "MP3" && track.LinkInfo.VideoLink.All(x => x.HlsInfo != null &&  x.HlsInfo.MediaType == "VideoWithAudio" ))
                {
                    chosenQInfo = track.LinkInfo.VideoLink.OrderBy(x => x.m_video.Height).FirstOrDefault();
                }
                else
                {
                    // Otherwise the variant with the highest audio bitrate wins. On a tie, a later
                    // AAC variant in an MP4 container replaces the current choice, e.g. bitrates
                    // 128, 192 WebM and 192 AAC/MP4 end on the third.
                    foreach (var info in track.LinkInfo.VideoLink)
                    {
                        if (info.m_audio != null)
                        {
                            _logger.Debug("Audio codec " + info.m_audio.CodecID);
                            _logger.Debug("Audio bitrate " + info.m_audio.Bitrate);
                            if (chosenQInfo == null)
                            {
                                chosenQInfo = info;
                            }
                            else if (info.m_audio.Bitrate > chosenQInfo.m_audio.Bitrate)
                            {
                                chosenQInfo = info;
                            }
                            else if (info.m_audio.Bitrate == chosenQInfo.m_audio.Bitrate && info.m_audio.CodecID == CodecID.FM_CODEC_ID_AAC && info.m_formatType == AlvaLin.FormatType.MP4)
                            {
                                chosenQInfo = info;
                            }
                        }
                    }
                }
            }

            // With no match the first listed variant is used, so a track with at least one link
            // never comes back null.
            if (chosenQInfo == null)
            {
                if (track.LinkInfo.VideoLink.Count > 0)
                {
                    chosenQInfo = track.LinkInfo.VideoLink[0];
                }
            }

            if (chosenQInfo != null)
            {
                if (chosenQInfo.m_video != null)
                {
                    _logger.Debug("Chosen size = " + chosenQInfo.m_video.Width + "x" + chosenQInfo.m_video.Height);
                }
                if (chosenQInfo.m_audio != null)
                {
                    _logger.Debug("Chosen audio codec = " + chosenQInfo.m_audio.CodecID);
                    _logger.Debug("Chosen audio bitrate = " + chosenQInfo.m_audio.Bitrate);
                }
            }

            return chosenQInfo;
        }

        /// <summary>
        /// Non-URLTrack tracks get an empty QualityInfo with no Audio, Video or DownloaderQInfo;
        /// CreateDownloadSourceQueue skips its analytics event for such results.
        /// </summary>
        public override ConverterCommon.Models.QualityInfo QualityInfoToDownload(URLTrackBase track, ISettings cProps)
        {
            if (!(track is URLTrack))
            {
                return new ConverterCommon.Models.QualityInfo();
            }
            return DownloadQInfoToQualityInfo(QualityInfoToDownloadStatic((URLTrack) track, cProps, _options.UseCUDA));
        }

        /// <summary>
        /// Wraps a downloader variant in the converter's QualityInfo, keeping the original in
        /// DownloaderQInfo and copying stream parameters into FormatCodec objects. A null variant,
        /// or one with no stream, returns with only DownloaderQInfo set, so Video, Audio and
        /// Extension stay unset.
        /// </summary>
        public static ConverterCommon.Models.QualityInfo DownloadQInfoToQualityInfo(AlvaLin.QualityInfo downloaderInfo)
        {
            ConverterCommon.Models.QualityInfo qInfo = new ConverterCommon.Models.QualityInfo();
            qInfo.DownloaderQInfo = downloaderInfo;
            if (downloaderInfo?.m_video == null && downloaderInfo?.m_audio == null)
            {
                return qInfo;
            }
            if (downloaderInfo.m_video != null)
            {
                qInfo.Video = new FormatCodecVideo();
                qInfo.Video.CodecBSTR = downloaderInfo.m_video.CodecBSTR;
                // Aspect source in order of preference: sample aspect, then frame aspect, then
                // square 1:1 samples when neither is given.
                if (downloaderInfo.m_video.AspectX > 0 && downloaderInfo.m_video.AspectY > 0)
                {
                    qInfo.Video.InitBySampleAspect(downloaderInfo.m_video.Width, downloaderInfo.m_video.Height,
                        downloaderInfo.m_video.AspectX, downloaderInfo.m_video.AspectY);
                }
                else if (downloaderInfo.m_video.FrameAspectX > 0 && downloaderInfo.m_video.FrameAspectY > 0)
                {
                    qInfo.Video.InitByFrameAspect(downloaderInfo.m_video.Width, downloaderInfo.m_video.Height,
                        downloaderInfo.m_video.FrameAspectX, downloaderInfo.m_video.FrameAspectY);
                }
                else
                {
                    qInfo.Video.InitBySampleAspect(downloaderInfo.m_video.Width, downloaderInfo.m_video.Height, 1, 1);
                }
                qInfo.Video.TimeBaseDen = downloaderInfo.m_video.TimeBaseDen;
                qInfo.Video.TimeBaseNum = downloaderInfo.m_video.TimeBaseNum;
                qInfo.Video.Bitrate = downloaderInfo.m_video.Bitrate;
            }
            if (downloaderInfo.m_audio != null)
            {
                qInfo.Audio = new FormatCodecAudio();
                qInfo.Audio.CodecBSTR = downloaderInfo.m_audio.CodecBSTR;
                qInfo.Audio.SampleRate = downloaderInfo.m_audio.SampleRate;
                qInfo.Audio.FrameSize = downloaderInfo.m_audio.FrameSize;
                qInfo.Audio.Channels = downloaderInfo.m_audio.Channels;
                qInfo.Audio.Bitrate = downloaderInfo.m_audio.Bitrate;

                // Only AAC, the MP3 family and AMR map to an extraction extension; other codecs
                // leave ExtractAudioExtension unset.
                switch (downloaderInfo.m_audio.CodecID)
                {
                    case CodecID.FM_CODEC_ID_AAC:
                        qInfo.ExtractAudioExtension = "aac";
                        break;

                    case CodecID.FM_CODEC_ID_MP3:
                    case CodecID.FM_CODEC_ID_MP3ADU:
                    case CodecID.FM_CODEC_ID_MP3ON4:
                            qInfo.ExtractAudioExtension = "mp3";
                            break;

                    case CodecID.FM_CODEC_ID_AMR_NB:
                    case CodecID.FM_CODEC_ID_AMR_WB:
                        qInfo.ExtractAudioExtension = "amr";
                        break;
                }
            }
            // Extension is the enum name of the container type.
            qInfo.Extension = downloaderInfo.m_formatType.ToString();
            return qInfo;
        }

        /// <summary>
        /// Shows one dialog for the last recorded failure. Parser errors are checked before
        /// downloader errors. Connection problems always get the connection dialog, while no-links
        /// and not-found get the no-video dialog only for a single-track batch. Anything else falls
        /// through to the generic download error dialog.
        /// </summary>
        public override void ShowErrorMessage()
        {
            _logger.Info("ParserError: " + _lastParserError + "  DownloaderError: " + _lastDownloaderError);
            switch (_lastParserError)
            {
                case MediaSiteParser.ParsingResult.InternetProblems:
                    DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError);
                    return;
                case MediaSiteParser.ParsingResult.NoLinks:
                    if (Tracks.Count == 1)
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleNoVideo, QuavaLia.MsgTextNoVideo);
                        return;
                    }
                    break;
            }
            switch (_lastDownloaderError)
            {
                case ConverterCommon.Models.DownloaderBase.DownloadError.NotFound:
                    if (Tracks.Count == 1)
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleNoVideo, QuavaLia.MsgTextNoVideo);
                        return;
                    }
                    break;
                case ConverterCommon.Models.DownloaderBase.DownloadError.InternetProblems:
                    DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError);
                    return;
            }

            DravotoDialog.Show(QuavaLia.MsgTitleDownloadingError, MiroVia.MsgTextDownloadError);
        }

    }
}
