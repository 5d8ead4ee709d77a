/*
 * Wraps one video download and tracks it through State values such as Created, Initialized,
 * Working, Paused, Waiting, Stopped, Finished and Error, raising StateChanged, ProgressChanged and
 * Completed for the caller. The constructor validates input, and Initialize obtains an
 * IDownloader, either a reused persistent one or a new one added to the download manager. Start,
 * Resume, Pause and Wait change State at once but push the real downloader calls onto _queue as
 * prepared QueueAction objects. A 500 ms timer polls the downloader for progress and errors. The
 * manager's DownloadEnded and DownloadRemoved events finish the action, record an error, or delete
 * the output file after Stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.ErrorHandlers;
using DownloaderCommon.Errors;
using DownloaderCommon.ThreadSafeQueue;
using AlvaLin;
using MyDownloader.Core;
using NLog;
using System.Timers;
using System.Diagnostics;
namespace DownloaderCommon.Actions
{
    public class DownloadAction : IDownloadAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Polling period in milliseconds for ProgressTimerElapsed.
        /// </summary>
        private const int DownloadingTimerInterval = 500;
        private readonly IFileOperations _fileOperations;
        private readonly int _segmentCount;
        /// <summary>
        /// Backing field for State; write through the State property so the events fire.
        /// </summary>
        private State _state;
        private readonly string _outputFileName;
        private readonly SingleVideoInfo _videoInfo;
        private readonly QualityInfo _qualityInfo;
        private readonly IErrorHandler _errorHandler;
        /// <summary>
        /// Set when validation or initialization fails, or from the error handler when the
        /// downloader reports a nonzero Error; exposed through Error.
        /// </summary>
        private DownloadError _downloadError;
        private ResourceLocation _resourceLocation;
        private IDownloader _downloader;
        private Detector _detector;
        private System.Timers.Timer _progressTimer;
        private double _progress;
        private bool _isPersistent;
        /// <summary>
        /// Holds the downloader's FileSize stored by FinishAction; Processed returns it only while
        /// no downloader is set.
        /// </summary>
        private double _downloaded;
        /// <summary>
        /// Pause, Wait, Resume, Continue and Start enqueue the three prepared actions here instead
        /// of calling the downloader directly.
        /// </summary>
        private readonly MultiThreadQueue _queue;
        private readonly IQueueAction _resume;
        private readonly IQueueAction _pause;
        private readonly IQueueAction _start;
        private IDownloadManager _downloadManager;
        /// <summary>
        /// Injected location; when null, ResourceLocation builds a new one from the video and
        /// quality info on every read.
        /// </summary>
        private ResourceLocation _location;
        private IPersistentDownloaders _persistentDownloaders;

        /// <summary>
        /// Validation runs first; if it sets Error, the constructor logs and returns before storing
        /// path, info, handler and timer and before Initialize, so such an object keeps a null
        /// downloader and a null _videoInfo, which Stop checks for.
        /// </summary>
        public DownloadAction(SingleVideoInfo videoInfo, QualityInfo qualityInfo, string path,
            IErrorHandler errorHandler, int segmentCount, IFileOperations fileOperations,
            bool isPersistent = false, IDownloader downloader = null, IDownloadManager downloadManager = null,
            ResourceLocation resourceLocation = null, IPersistentDownloaders persistentDownloaders = null)
        {
            _segmentCount = segmentCount;
            _fileOperations = fileOperations;
            CheckInputArgumentsIsCorrect(path, videoInfo, qualityInfo);

            // Created before the error check, so these fields are set even when construction
            // fails.
            _queue = new MultiThreadQueue();
            _resume = new QueueAction(ResumeDownloading);
            _pause = new QueueAction(() => PauseDownloading("pausing/waiting"));
            // The lambda reads _downloader when it runs, so it starts whichever downloader is
            // current then, including one replaced by Restart or by the persistent check.
            _start = new QueueAction(() => _downloader.Start());

            // Only CheckInputArgumentsIsCorrect has written State so far, so this detects a
            // validation failure.
            if (State == State.Error)
            {
                const string logMessage = "DownloadAction construction failed. Url: {0}";
                if (videoInfo != null && !string.IsNullOrEmpty(videoInfo.m_url))
                {
                    Logger.Error(logMessage, videoInfo.m_url);
                }
                else
                {
                    Logger.Error("DownloadAction construction failed. Url is unspecified");
                }

                return;
            }

            _outputFileName = path;
            _videoInfo = videoInfo;
            _qualityInfo = qualityInfo;
            _errorHandler = errorHandler;
            _isPersistent = isPersistent;
            _downloader = downloader;
            InitializeTimer();
            _errorHandler = errorHandler;
            _downloaded = 0;
            // Created must be set before Initialize; CheckIsDownloaderNotNull also relies on
            // Created to trigger a late Initialize.
            State = State.Created;
            // These are stored before Initialize, which reads DownloadManager,
            // PersistentDownloaders and ResourceLocation.
            PersistentDownloaders = persistentDownloaders;
            DownloadManager = downloadManager;
            ResourceLocation = resourceLocation;
            Initialize();
        }

        public IPersistentDownloaders PersistentDownloaders
        {
            // Falls back to the shared PersistentDownloaders.Instance when none was injected.
            get { return _persistentDownloaders ?? DownloaderCommon.PersistentDownloaders.Instance; }
            set { _persistentDownloaders = value; }
        }
        public ResourceLocation ResourceLocation
        {
            get { return _location ?? ResourceLocation.FromQualityInfo(_videoInfo, _qualityInfo); }
            set { _location = value; }
        }

        public IDownloadManager DownloadManager
        {
            // Falls back to the shared DownloadManager.Instance when none was injected.
            get { return _downloadManager ?? MyDownloader.Core.DownloadManager.Instance; }
            set { _downloadManager = value; }
        }

        public State State
        {
            get { return _state; }
            set
            {
                // Setting the current value again raises no events.
                if (_state == value)
                {
                    return;
                }

                _state = value;
                // Entering Error forces progress to 100 and raises ProgressChanged before
                // StateChanged, so listeners see a full bar together with the error.
                if (_state == State.Error)
                {
                    _progress = 100;
                    OnProgressChanged(Progress);
                }

                // The last recorded error travels with every state change, because _downloadError
                // is never cleared.
                OnStateChanged(_state, Error);
            }
        }
        public double Progress
        {
            get { return _progress; }
        }
        public IError Error
        {
            get { return _downloadError; }
        }

        public TimeSpan EstimatedTime
        {
            // Zero while no downloader exists.
            get { return _downloader == null ? TimeSpan.Zero : _downloader.Left; }
        }

        private void InitializeTimer()
        {
            // With AutoReset, Elapsed fires every 500 ms until Stop, on a thread-pool thread, so
            // the handler can run alongside calls from other threads.
            _progressTimer = new System.Timers.Timer { Interval = DownloadingTimerInterval };
            _progressTimer.Elapsed += ProgressTimerElapsed;
            _progressTimer.AutoReset = true;
        }

        public event ProgressChangedEventHandler ProgressChanged;
        private void OnProgressChanged(double progress)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(progress));
            }
        }

        public event StateChangedEventHandler StateChanged;
        public void OnStateChanged(State state, IError error = null)
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(this, new StateChangedEventArgs(state, error));
            }
        }

        public event CompletedEventHandler Completed;
        public void OnCompleted(string outputFilename)
        {
            CompletedEventHandler handler = Completed;
            if (handler != null)
            {
                handler(this, new CompletedEventArgs(outputFilename));
            }
        }

        /// <summary>
        /// Runs only from Initialized, which is also how Continue starts an action; parameters is
        /// not read.
        /// </summary>
        public void Start(object parameters)
        {
            if (State != State.Initialized)
            {
                return;
            }
            // State is Initialized here, so a missing downloader only records InitlalizationError
            // and does not re-initialize.
            CheckIsDownloaderNotNull();

            Logger.Info("DownloadAction is starting. Url: {0}", _videoInfo.m_url);

            // For persistent downloads this blocks the caller until detection completes, then
            // either re-registers the reused downloader or replaces it with a new one.
            if (_isPersistent)
            {
                StartWithQualityInfoCheck();
            }
            // The start call itself is queued; the timer and the Working state follow immediately.
            if (_downloader != null)
            {
                _queue.Queue(_start);
            }
            _progressTimer.Start();
            State = State.Working;
        }

        /// <summary>
        /// Stop removes the current downloader from the manager; clearing the field lets Initialize
        /// fetch or create a fresh one and return to Initialized unless adding fails.
        /// </summary>
        public void Restart()
        {
            Stop();
            _downloader = null;
            Initialize();
        }

        public void Stop()
        {
            // A Finished action has nothing to stop, and a null _videoInfo means the constructor
            // returned early.
            if (State == State.Finished || _videoInfo == null)
            {
                return;
            }
            CheckIsDownloaderNotNull();
            
            Logger.Info("DownloadAction is stopping. Url: {0}", _videoInfo.m_url);
            // Stopped is set before the removal is queued, so DownloadManagerDownloadRemoved
            // deletes the file and DownloadManagerDownloadEnded ignores the end.
            State = State.Stopped;
            StopTimerAndRemoveDownload();
        }

        public void Pause()
        {
            if (State != State.Working)
            {
                return;
            }

            // State changes at once; the downloader's Pause runs later from the queue.
            State = State.Paused;
            _queue.Queue(_pause);
        }

        /// <summary>
        /// From Working this queues a pause and moves to Waiting; from Paused the downloader is
        /// already paused, so only the state changes. Continue later resumes a Waiting action.
        /// </summary>
        public void Wait()
        {
            if (State != State.Paused && State != State.Working)
            {
                return;
            }

            if (State == State.Working)
            {
                _queue.Queue(_pause);
            }
            State = State.Waiting;
        }

        private void PauseDownloading(string status)
        {
            CheckIsDownloaderNotNull();
            Logger.Info("DownloadAction is " + status + ". Url: {0}", _videoInfo.m_url);
            if (_downloader != null)
            {
                _downloader.Pause();
            }
        }

        /// <summary>
        /// Returns 0 for a negative count and 1 for any state IsWorkingInQueue accepts. Otherwise
        /// it returns 1 only after moving Waiting to Working or starting an Initialized action.
        /// Example: Waiting sets Working, queues _resume and returns 1; Stopped returns 0 unless
        /// IsWorkingInQueue accepts it.
        /// </summary>
        public int Continue(int count)
        {
            if (count < 0)
            {
                return 0;
            }

            if (State.IsWorkingInQueue())
            {
                return 1;
            }

            if (State != State.Initialized && State != State.Waiting)
            {
                return 0;
            }

            if (State == State.Waiting)
            {
                State = State.Working;
                _queue.Queue(_resume);
            }
            // Checked after the Waiting branch, which leaves State Working, so at most one branch
            // runs.
            if (State == State.Initialized)
            {
                Start(null);
            }

            return 1;
        }

        /// <summary>
        /// Only from Paused; a Waiting action is resumed through Continue instead.
        /// </summary>
        public void Resume()
        {
            if (State != State.Paused)
            {
                return;
            }

            State = State.Working;
            _queue.Queue(_resume);
        }

        private void ResumeDownloading()
        {
            CheckIsDownloaderNotNull();

            Logger.Info("DownloadAction is resuming. Url: {0}", _videoInfo.m_url);
            if (_downloader != null)
            {
                _downloader.Start();
            }
            // Restarts the polling that ProgressTimerElapsed stops when the downloader reports an
            // error.
            _progressTimer.Start();
        }

        /// <summary>
        /// Subscribes to the manager's events, then obtains a downloader if none is set; if
        /// SetDownloader sets Error, State stays Error instead of becoming Initialized.
        /// </summary>
        private void Initialize()
        {
            DownloadManager.DownloadEnded += DownloadManagerDownloadEnded;
            DownloadManager.DownloadRemoved += DownloadManagerDownloadRemoved;

            if (_downloader == null)
            {
                SetDownloader();
            }

            if (State != State.Error)
            {
                State = State.Initialized;
                Logger.Info("DownloadAction has successfully initilized. Url: {0}", _videoInfo.m_url);
            }
            else
            {
                Logger.Info("DownloadAction initialisation failed. Url: {0}", _videoInfo.m_url);
            }
        }

        private void SetDownloader()
        {
            // Persistent mode first looks up an existing downloader by the quality URL and creates
            // a new one only when none is registered.
            if (_isPersistent)
            {
                IDownloader persistentDownloader = PersistentDownloaders.GetDownloader(_qualityInfo.m_url);
                if (persistentDownloader != null)
                {
                    _downloader = persistentDownloader;
                }
                else
                {
                    AddVideoToDownloadManager();
                }
            }
            else
            {
                AddVideoToDownloadManager();
            }
        }

        private void AddVideoToDownloadManager()
        {
            try
            {
                // Any exception from Add becomes InitlalizationError and the Error state instead
                // of propagating to the caller.
                _downloader = DownloadManager.Add(ResourceLocation, _outputFileName, false, _segmentCount);
            }
            catch (Exception e)
            {
                Logger.Error("DownloadAction failed to add video to DownloadManager with error: \"{0}\"; Url: {1}", e.Message, _videoInfo.m_url);
                _downloadError = DownloadError.InitlalizationError;
                State = State.Error;
            }
        }

        private void StartWithQualityInfoCheck()
        {
            _detector = new Detector();
            // Open starts detection; the loop polls isCompleted every 100 ms on the calling
            // thread, so Start does not return until detection ends.
            _detector.Open(_videoInfo, DetectMode.NORMAL);
            while (!_detector.isCompleted)
            {
                Thread.Sleep(100);
            }

            HandlePersistentDownloadDetectResult();
        }

        private void HandlePersistentDownloadDetectResult()
        {
            // A missing or failed detection replaces the reused downloader with a newly added one;
            // success registers the reused downloader with the manager.
            if (_detector == null || _detector.Error != 0)
            {
                ReinitializePersistentDownload();
            }
            else
            {
                DownloadManager.Add(_downloader, false);
            }
        }
        
        private void ReinitializePersistentDownload()
        {
            AddVideoToDownloadManager();
        }

        /// <summary>
        /// On each tick, a nonzero downloader Error stops polling, maps the code into
        /// _downloadError, enters Error and queues a pause of the downloader.
        /// </summary>
        private void ProgressTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CheckIsDownloaderNotNull();

            if (_downloader.Error != 0)
            {
                _progressTimer.Stop();
                SetErrorState();
                _queue.Queue(_pause);
            }
            // Skipped once Finished, so a tick already in flight cannot replace the 100 that
            // FinishAction set.
            if (State != State.Finished)
            {
                UpdateProgress();
            }
        }

        private void UpdateProgress()
        {
            CheckIsDownloaderNotNull();
            // ProgressChanged fires only when the downloader's Progress differs from the last
            // value seen.
            if (_progress != _downloader.Progress)
            {
                _progress = _downloader.Progress;
                OnProgressChanged(_progress);
            }
        }

        private void CheckInputArgumentsIsCorrect(string path, SingleVideoInfo videoInfo, QualityInfo qualityInfo)
        {
            // Both checks run: a blank path together with null info ends as InitlalizationError,
            // because the second assignment wins.
            if (string.IsNullOrWhiteSpace(path))
            {
                _downloadError = DownloadError.CannotSave;
                State = State.Error;
            }

            if (videoInfo == null || qualityInfo == null)
            {
                _downloadError = DownloadError.InitlalizationError;
                State = State.Error;
            }
        }

        private void RemoveFileAsync()
        {
            // The file is deleted on a thread-pool thread, so the event handler returns before the
            // deletion finishes.
            ThreadPool.QueueUserWorkItem(_ => _fileOperations.RemoveFile(_outputFileName));
        }

        private void FinishAction()
        {
            Trace.WriteLine("Download action finished");
            Logger.Info("DownloadAction finished. Url: {0}", _videoInfo.m_url);
            _progressTimer.Stop();
            // Kept so Processed can still report the size after _downloader is cleared.
            _downloaded = _downloader.FileSize;
            _progress = 100;
            // StateChanged fires first; ProgressChanged and Completed handlers then already see
            // Finished.
            State = State.Finished;
            OnProgressChanged(_progress);
            OnCompleted(_outputFileName);
        }

        private void SetErrorState()
        {
            // The handler maps the raw code. With DownloaderErrorHandler, 0x85 has bit 0x80 set
            // and becomes ConnectionProblems (36), and 0x16 has bit 0x10 set and becomes
            // NotEnoughFreeSpaceError (40). The cast requires the handler to return a
            // DownloadError instance.
            _downloadError = (DownloadError) _errorHandler.ParseError(_downloader.Error);
            State = State.Error;
        }

        /// <summary>
        /// With no downloader, Created runs Initialize to obtain one; any other state records
        /// InitlalizationError and returns without changing State or throwing.
        /// </summary>
        private void CheckIsDownloaderNotNull()
        {
            if (_downloader == null)
            {
                if (State == State.Created)
                {
                    Initialize();
                }
                else
                {
                    _downloadError = DownloadError.InitlalizationError;
                    return;
                }
            }
        }

        private void StopTimerAndRemoveDownload()
        {
            _progressTimer.Stop();
            // The local copy makes the queued work item remove this downloader even if Restart
            // clears _downloader before it runs.
            IDownloader downloader = _downloader;
            ThreadPool.QueueUserWorkItem(state => DownloadManager.RemoveDownload(downloader));
        }

        private void DownloadManagerDownloadRemoved(object sender, DownloaderEventArgs e)
        {
            // Deletes the output file for any removal the manager reports while this action is
            // Stopped.
            if (State == State.Stopped)
            {
                RemoveFileAsync();
            }
        }

        private void DownloadManagerDownloadEnded(object sender, DownloaderEventArgs e)
        {
            // Ignores the ends of other downloads reported by the same manager.
            if (e.Downloader != _downloader)
            {
                return;
            }

            // The timer has already recorded the error, so this only logs.
            if (State == State.Error)
            {
                Trace.WriteLine("Download ended with error state.");
                Trace.WriteLine(e.Downloader.Error);
                Logger.Error("DownloadAction ended with error code: {0}", e.Downloader.Error);
                return;
            }

            // Finished or Stopped needs no further handling; Stop has already queued removal.
            if (State == State.Finished || State == State.Stopped)
            {
                return;
            }

            // A nonzero code the timer has not yet seen sets Error here and removes the download;
            // the file stays, because State is Error, not Stopped.
            if (_downloader.Error != 0)
            {
                Trace.WriteLine(_downloader.Error);
                Logger.Error("DownloadAction ended with error code: {0}", _downloader.Error);
                SetErrorState();
                StopTimerAndRemoveDownload();
                return;
            }

            // A clean end completes the action.
            FinishAction();
        }

        public double Processed
        {
            // The live transferred amount while a downloader exists; otherwise the size stored at
            // finish, or 0.
            get { return _downloader == null ? _downloaded : _downloader.Transfered; }
        }

        public double Speed
        {
            // Rate divided by 1024, so 3072 becomes 3; 0 without a downloader.
            get { return _downloader == null ? 0 : _downloader.Rate / 1024; }
        }

        public int SpeedLimit
        {
            // Ignored while no downloader exists, and not kept for one created later.
            set
            {
                if (_downloader != null)
                {
                    _downloader.SpeedLimit = value;
                }
            }
        }

        public List<string> TempPathes
        {
            // Returns a new list on each read, holding only the output path.
            get { return new List<string>() { _outputFileName }; }
        }
    }
}
