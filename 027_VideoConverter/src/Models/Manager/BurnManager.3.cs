/*
 * Runs a convert-then-burn job. Convert builds the TrackManager list that the UI reads: one entry
 * per output, or one joined entry plus download entries. It sends local tracks to BaseConverter
 * and URL tracks to Downloader, and the download handlers then pass each finished URL track on to
 * the converter. The DravotoBurner made in the constructor reports erase and burn state. Cancel,
 * CanPause and Progress use that state to decide whether conversion or disc writing is in charge.
 * The disc checks and the burn itself are virtual members with fixed defaults here, left to
 * overrides, and PrepareConverterToConvert must succeed before any download or conversion starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using Common;
using Common.Presets;
using NLog;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Views;

namespace VideoConverter.Models.Manager
{
    public class BurnManager : ProcessManagerBase
    {
        #region Fields

        private static Logger _logger = LogManager.GetCurrentClassLogger();

    
        /// <summary>
        /// Scale for EraseProgress in Progress: a finished erase (100) gives 100 * 0.05 = 5.0, the
        /// same offset the Burning stage starts from.
        /// </summary>
        public const double EraseMaxProgress = 0.05;
        public const double BurnCoeff = 1.0;


        private DravotoBurner _burner;
        public DravotoBurner Burner
        {
            get { return _burner; }
        }

        /// <summary>
        /// Outcome of a disc check; CheckDiscCompilanceToConvertedDVDBD produces it and
        /// BurnCopy(CheckDiscResult) consumes it.
        /// </summary>
        public enum CheckDiscResult
        {
            Empty,
            Erase,
            Cancel
        }


        /// <summary>
        /// When true, Progress keeps 5 points for erasing and scales the rest by 0.95; when false,
        /// burning and conversion fill the whole range.
        /// </summary>
        public bool ErasedBeforeBurning = false;

        #endregion


        #region Ctor
        /// <summary>
        /// Stores the settings and the dialog shower, then creates the burner so that Burner and
        /// the handler methods have an instance to use from construction on.
        /// </summary>
        public BurnManager(IDiscSettings discSettings, IDravotoDialogShower dialogShower, Downloader downloader = null)
            : base(discSettings, downloader)
        {
            _discSettings = discSettings;
            _dialogShower = dialogShower;

            InitBurner();
        }
        #endregion



        #region Public methods
        private readonly IDravotoDialogShower _dialogShower;
        private readonly IDiscSettings _discSettings;

        public bool DiscIsInput { get; set; }
        /// <summary>
        /// Zero selects the Progress formulas that blend download, conversion and burn; any other
        /// value switches to formulas that count only erase and burn.
        /// </summary>
        public int BurnedDiscCount { get; set; }

        public IDiscSettings DiscSettings
        {
            get { return _discSettings; }
        }


        #region BurnManager methods

        /// <summary>
        /// Convenience overload that supplies a new DravotoDialogShower and chains to the main
        /// constructor.
        /// </summary>
        public BurnManager(IDiscSettings discSettings, Downloader downloader = null)
            : this(discSettings, new DravotoDialogShower(), downloader)
        {
        }

        public void InitBurner()
        {
            // Creates the burner only while none exists, so repeated calls keep the same instance
            // and its event subscriptions.
            if (_burner == null) _burner = DravotoBurner.CreateBurner();
        }

        /// <summary>
        /// Subscribes the erase and burn completion handlers; C# events accept duplicate
        /// subscriptions, so calling this twice without RemoveHandlerBurner makes each handler run
        /// twice.
        /// </summary>
        public void AddHandlerBurner()
        {
            if (_burner != null)
            {
                _burner.EraseFinished += EraseFinishedHandler;
                _burner.BurnFinished += BurnFinishedHandler;
            }
        }
        
        /// <summary>
        /// Counterpart of AddHandlerBurner; removing a handler that was never added has no effect
        /// on a C# event.
        /// </summary>
        public void RemoveHandlerBurner()
        {
            if (_burner != null)
            {
                _burner.EraseFinished -= EraseFinishedHandler;
                _burner.BurnFinished -= BurnFinishedHandler;
            }
        }

        public virtual void DeviceArrival(string letter){}

        public bool BurnCopy()
        {
            // Each call adds DeviceArrival to the main view's DiscArrival event before the disc is
            // checked.
            MainView._MainView.DiscArrival += DeviceArrival;
            // Checks the disc against the converted DVD/BD output and passes the result to the
            // virtual overload; in this class that check returns Cancel and the overload returns
            // true.
            return BurnCopy(CheckDiscCompilanceToConvertedDVDBD());
        }

        public virtual bool BurnCopy(CheckDiscResult discRes) { return true; }

        public virtual bool Burn() { return true; }

        public virtual bool CheckDiscLayer() { return true; }

        public virtual bool CheckDiscSize() { return true; }

        public virtual bool CheckIfDiscIsInput()
        {
            return false;
        }



        /// <summary>
        /// Static WPF handler that releases OpeningMutex; Mutex.ReleaseMutex throws if the calling
        /// thread does not own the mutex, so it must run on the thread that acquired it.
        /// </summary>
        public static void AnalogWaitingDiscPropertiesLoaded(object sender, RoutedEventArgs e)
        {
            OpeningMutex.ReleaseMutex();
        }

        /// <summary>
        /// Reads disc properties on the calling thread, then closes the waiting dialog if one is
        /// open and marks the tracks as opened while holding OpeningMutex.
        /// </summary>
        public void CheckDiscPropertiesInSeparateThread()
        {
            _burner.CheckDiscProperties();

            // Blocks until OpeningMutex is free, so the _analogWaitingOpened check and the
            // _tracksOpened update happen as one step relative to other holders of the mutex.
            OpeningMutex.WaitOne();
            if (_analogWaitingOpened)
            {
                // Dispatcher.Invoke runs the dialog update on the UI thread and waits for it, so
                // the mutex is not released until the dialog has been told to close.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (_analogWaiting != null)
                    {
                        // Unhooked first because setting DialogResult closes the window and raises
                        // Closing; without this, AnalogWaitingClosing would also run for this
                        // programmatic close.
                        _analogWaiting.Closing -= AnalogWaitingClosing;
                        _analogWaiting.DialogResult = true;
                    }
                }));
            }

            _tracksOpened = true;
            OpeningMutex.ReleaseMutex();
        }


        public virtual CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            return CheckDiscResult.Cancel;
        }

        public virtual CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            return CheckDiscResult.Cancel;
        }
        #endregion
        #endregion

        #region BurnFinishedHandler methods
        /// <summary>
        /// Only logs the erase outcome; it does not change track or manager state.
        /// </summary>
        private void EraseFinishedHandler()
        {
            _logger.Debug("EraseFinishedHandler");
            switch (_burner.EraseState)
            {
                case OperationState.Finished:
                    _logger.Debug("EraseFinishedHandler state: Erased");
                    break;
                case OperationState.Cancelled:
                    _logger.Debug("EraseFinishedHandler state: Cancelled");
                    break;
                default:
                    _logger.Debug("EraseFinishedHandler state: " + _burner.EraseState);
                    break;
            }
        }

        public virtual void BurnFinishedHandler() { }
        #endregion

        #region DownloadTrackStateChangedHandler methods
        /// <summary>
        /// Maps the state of one downloader queue entry onto its TrackManager, copies the percent
        /// and notifies listeners. The argument is a boxed int queue index, so any other type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public override void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int index = TrackManagerIndexByIndexInDownloader(sourceIndex);

            // Running maps to Waiting and Paused to WaitingForUserInput; Finished depends on which
            // step finished, and any Finished operation not listed leaves the state unchanged.
            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.Running:
                    TrackManagers[index].State = ProcessState.Waiting;
                    break;
                case OperationState.Paused:
                    TrackManagers[index].State = ProcessState.WaitingForUserInput;
                    break;
                case OperationState.Finished:
                    switch (Downloader.DownloadSourceQueue[sourceIndex].Operation)
                    {
                        case DownloaderBase.OperationType.AnalyzeUrl:
                            TrackManagers[index].State = ProcessState.Waiting;
                            break;
                        case DownloaderBase.OperationType.DownloadTrack:
                        case DownloaderBase.OperationType.RemoveAudio:
                        case DownloaderBase.OperationType.MergeFile:
                            TrackManagers[index].State = ProcessState.Downloading;
                            break;
                    }
                    break;
                // A download error pauses this track, clears every other Waiting track to None,
                // cancels the converter and marks the last manager Stopped; each of these is
                // announced at once.
                case OperationState.Error:
                    TrackManagers[index].State = ProcessState.Paused;
                    TrackManagerStateChangedCall(index);
                    for (var i = 0; i < TrackManagers.Count; i++)
                    {
                        if (TrackManagers[i].State == ProcessState.Waiting)
                        {
                            TrackManagers[i].State = ProcessState.None;
                            TrackManagerStateChangedCall(i);
                        }
                    }
                    BaseConverter.Cancel();
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.Stopped;
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
                case OperationState.Cancelled:
                    TrackManagers[index].State = ProcessState.Cancelled;
                    break;
                // A queued download, audio removal or merge step shows as Waiting, while a URL
                // analysis that has not started shows as None.
                case OperationState.NotStarted:
                    if (Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.RemoveAudio ||
                        Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.MergeFile ||
                        Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.DownloadTrack)
                    {
                        TrackManagers[index].State = ProcessState.Waiting;
                    }
                    else
                    {
                        TrackManagers[index].State = ProcessState.None;
                    }
                    break;
            }
            // Runs for every state, so in the error case the failed track is announced a second
            // time along with its final percent.
            TrackManagers[index].Percent = Downloader.DownloadSourceQueue[sourceIndex].Percent;
            TrackManagerStateChangedCall(index);
        }
        #endregion

        #region DownloadTrackManageFinishedHandler methos
        /// <summary>
        /// Runs when a downloader queue entry ends. DownloadedFileCount is incremented before the
        /// state is checked, so failed entries are counted too.
        /// </summary>
        public override void DownloadTrackManageFinishedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int index = TrackManagerIndexByIndexInDownloader(sourceIndex);
            DownloadedFileCount += 1;

            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.Finished:
                    TrackManagers[index].State = ProcessState.Downloaded;
                    // The download-list entry is marked Downloaded only when every non-list
                    // download manager has reached Downloaded; if several managers are list
                    // entries, the last one found is used.
                    var dowbloadListIsFinished = true;
                    var downloadListIndex = -1;
                    for (var i = 0; i < TrackManagers.Count; i++)
                    {
                        if (TrackManagers[i].IsDownloadsList)
                        {
                            downloadListIndex = i;
                        }
                        else
                        {
                            if ((TrackManagers[i].State != ProcessState.Downloaded) && TrackManagers[i].IsDownload)
                                dowbloadListIsFinished = false;
                        }
                    }
                    if (dowbloadListIsFinished && downloadListIndex != -1)
                    {
                        TrackManagers[downloadListIndex].State = ProcessState.Downloaded;
                    }

                    // Hands the downloaded track to the converter at its position in Track.Tracks;
                    // the duration total passed by ref is local and is not used after the call.
                    long totalDurationToYoutube = 0;
                    BaseConverter.AddURLTrack(Downloader.DownloadSourceQueue[sourceIndex].Track, Track.Tracks.IndexOf((Track)Downloader.DownloadSourceQueue[sourceIndex].Track), ref totalDurationToYoutube);
                    if (JoinSettings.Join && Track.Tracks.Count > 1)
                    {
                        // When joining several tracks, the count of queued converter sources is
                        // stored in _toYoutubeCount after each download is added.
                        _toYoutubeCount = BaseConverter.SourceQueue.Count();
                    }
                    

                    TrackManagerStateChangedCall(index);
                    if (downloadListIndex != -1)
                    {
                        TrackManagerStateChangedCall(downloadListIndex);
                    }
                    // Called after the state notifications so listeners see Downloaded before the
                    // finished track is moved.
                    MoveFinishedTrack(index);
                    break;

                // Same stop sequence as the state-changed handler, except that the download-list
                // entry goes to Paused rather than None and the downloader is also cancelled.
                case OperationState.Error:
                    TrackManagers[index].State = ProcessState.Paused;
                    TrackManagerStateChangedCall(index);
                    for (var i = 0; i < TrackManagers.Count; i++)
                    {
                        if (TrackManagers[i].State == ProcessState.Waiting)
                        {
                            if (TrackManagers[i].IsDownloadsList)
                            {
                                TrackManagers[i].State = ProcessState.Paused;
                            }
                            else
                            {
                                TrackManagers[i].State = ProcessState.None;
                            }
                            TrackManagerStateChangedCall(i);
                        }
                    }
                    BaseConverter.Cancel();
                    Downloader.Cancel(null);
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.Stopped;
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
            }
            // Runs for every end state, including ones not handled above.
            UpdateDownloadListTrack();
                        
        }
        #endregion

        #region Cancel methods
        /// <summary>
        /// While the burner is erasing, burning or finishing, only the burner is cancelled;
        /// otherwise the downloader (if it has queued work) and the converter are cancelled. In
        /// both cases every manager still in EraseWaiting, BurnWaiting or None is set to Cancelled
        /// and announced.
        /// </summary>
        public override void Cancel()
        {
            if (_burner.BurnState == OperationState.Running || _burner.BurnState == OperationState.Finishing || _burner.EraseState == OperationState.Running)
            {
                _burner.Cancel();
            }
            else
            {
                if (Downloader.DownloadSourceQueue.Count > 0)
                {
                    Downloader.Cancel(null);
                }
                BaseConverter.Cancel();
            }
            for (var i = 0; i < TrackManagers.Count(); ++i)
                if (TrackManagers[i].State == ProcessState.EraseWaiting ||
                    TrackManagers[i].State == ProcessState.BurnWaiting ||
                    TrackManagers[i].State == ProcessState.None)
                {
                    TrackManagers[i].State = ProcessState.Cancelled;
                    TrackManagerStateChangedCall(i);
                }
        }

        #endregion

        #region Progress methods
        /// <summary>
        /// Overall percent for the job, clamped to 0 to 100 and pushed to the taskbar bar on every
        /// read. The disc formulas divide by twice the converter duration plus the downloader
        /// duration, so burning gets a share equal to conversion. Example: converter at 100 with
        /// duration 10, no downloads, BurnProgress 40, no erase: (40*10 + 100*10) / 20 = 70.
        /// </summary>
        public override double Progress
        {
            get
            {
                double res;
                if (BurnedDiscCount == 0)
                {
                    switch (State)
                    {
                        case ProcessState.Erasing:
                            // Erasing adds up to 5.0 from EraseProgress to the download and
                            // conversion share scaled by 0.95.
                            res = EraseProgress * EraseMaxProgress + 0.95 * ((Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                            break;
                        case ProcessState.Burning:
                            // Once burning starts, the full 5.0 erase share is fixed; e.g. a ratio
                            // of 50 gives 5 + 0.95 * 50 = 52.5.
                            res = 5.0 + 0.95 * ((Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                            break;
                        default:
                            if (_discSettings.BurnAction == BurnActionEnum.SaveFolder)
                            {
                                // Saving to a folder has no burn step, so the denominator counts
                                // the converter duration only once.
                                res = ((Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                            }
                            else
                            {
                                // Before burning starts, the burn share adds nothing to the
                                // numerator, so finished conversion alone reaches about half.
                                if (Burner.BurnState == OperationState.NotStarted)
                                {
                                    if (!ErasedBeforeBurning)
                                    {
                                        res = ((Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                                    }
                                    else
                                    {
                                        res = 0.95 * ((Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                                    }
                                }
                                else
                                {
                                    if (!ErasedBeforeBurning)
                                    {
                                        res = ((BurnProgress * BaseConverter.TotalDuration * 1.0 + Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                                    }
                                    else
                                    {
                                        res = 5.0 + 0.95 * ((BurnProgress * BaseConverter.TotalDuration * 1.0 + Downloader.Progress * Downloader.TotalDuration * 1.0 + BaseConverter.Progress * BaseConverter.TotalDuration * 1.0) / (BaseConverter.TotalDuration * 1.0 + BaseConverter.TotalDuration * 1.0 + Downloader.TotalDuration * 1.0));
                                    }
                                }
                            }
                            break;
                    }

                }
                else
                {
                    // For later copies, conversion is not counted: erase fills 0 to 5 and burning
                    // moves from there, e.g. BurnProgress 40 after an erase gives 5 + 0.95 * 40 =
                    // 43.
                    switch (State)
                    {
                        case ProcessState.Erasing:
                            res = EraseProgress * EraseMaxProgress;
                            break;
                        case ProcessState.Burning:
                            res = 5.0;
                            break;
                        default:
                            if (Burner.BurnState == OperationState.NotStarted)
                            {
                                res = 0.0;
                            }
                            else
                            {
                                if (!ErasedBeforeBurning)
                                {
                                    res = BurnProgress;
                                }
                                else
                                {
                                    res = 5.0 + 0.95 * BurnProgress;
                                }
                            }
                            break;
                    }

                }
                // Clamp before updating the taskbar so the bar never gets a value outside 0 to
                // 100.
                res = Math.Max(0.0, Math.Min(100.0, res));
                UpdateWindows7Bar(res, State);
                return res;
            }
        }

        /// <summary>
        /// Splits the burner percent into two phases using _finalizePercent (20): Running maps 50
        /// to 0.8 * 50 = 40, and Finishing maps 50 to 80 + 0.2 * 50 = 90. Other states pass the raw
        /// burner progress through.
        /// </summary>
        public double BurnProgress
        {
            get
            {
                switch (_burner.BurnState)
                {
                    case OperationState.Running:
                        return ((100.0 - _finalizePercent) / 100.0 * _burner.Progress);
                    case OperationState.Finishing:
                        return (100.0 - _finalizePercent + (_finalizePercent / 100.0) * _burner.Progress);
                    default:
                        return _burner.Progress;
                }
            }
        }

        /// <summary>
        /// Returns 100 once erasing has finished, whatever the burner now reports; in every other
        /// state it returns the burner's raw progress.
        /// </summary>
        public double EraseProgress
        {
            get
            {
                switch (_burner.EraseState)
                {
                    case OperationState.Running:
                        return _burner.Progress;
                    case OperationState.Finished:
                        return 100.0;
                    default:
                        return _burner.Progress;
                }
            }
        }

        /// <summary>
        /// Share of BurnProgress, in percent, kept for the Finishing phase; derived classes can
        /// change it.
        /// </summary>
        protected double _finalizePercent = 20;
        #endregion

        /// <summary>
        /// Pausing is allowed only while the converter or downloader is running or paused and the
        /// burner has neither erased nor burned anything yet.
        /// </summary>
        public override bool CanPause()
        {
            if (BaseConverter.State == OperationState.Running ||
                Downloader.State == OperationState.Running ||
                BaseConverter.State == OperationState.Paused ||
                Downloader.State == OperationState.Paused)
                if (Burner.BurnState == OperationState.NotStarted &&
                    Burner.EraseState == OperationState.NotStarted)
                    return true;
            return false;
        }

        #region FillOutputFileNames methods
        /// <summary>
        /// Gives every track the output name Title + ".mp4". Track.Tracks[0] is read
        /// unconditionally, so at least one track is required.
        /// </summary>
        public override void FillOutputFileNames()
        {
            var outputFileNames = new List<string> { Track.Tracks[0].Title + ".mp4" };
            for (var i = 1; i < Track.Tracks.Count; i++)
                outputFileNames.Add(Track.Tracks[i].Title + ".mp4");

            // Overwriting is turned off when the output path equals any input file: an audio or
            // cover image, a video file other than a DVD title, or a slideshow image or audio.
            // Convert deletes OutputPath when overwriting is on, so this keeps it from deleting a
            // source. The flag stays false afterwards because nothing here sets it back.
            if (SettingsBase.RewriteExistenedFile)
            {
                foreach (var track in Track.Tracks)
                {
                    if (track is AudioTrack)
                    {
                        if ((track as AudioTrack).FileName == _discSettings.OutputPath)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                        if ((track as AudioTrack).ImageFileName == _discSettings.OutputPath)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                    if (track is VideoTrack && !(track is DVDTitleTrack))
                    {
                        if ((track as VideoTrack).FileName == _discSettings.OutputPath)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                    if (track is SlideShowTrack)
                    {
                        if ((track as SlideShowTrack).ImageFileNameList.Contains(_discSettings.OutputPath))
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                        if ((track as SlideShowTrack).AudioFileName == _discSettings.OutputPath)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                }
            }
            
            if (!SettingsBase.RewriteExistenedFile)
            {
                // Without overwrite, names are made unique against OutputDirectory, e.g. two
                // tracks titled the same can no longer share one file.
                outputFileNames = UniqueFileNames(outputFileNames, _discSettings.OutputDirectory);
            }

            for (var i = 0; i < outputFileNames.Count; i++)
                Track.Tracks[i].OutputFileName = outputFileNames[i];
        }
        #endregion

        #region Convert methods
        /// <summary>
        /// Resets the managers, converter and downloader, then builds one TrackManager per output
        /// and starts work. It returns false if preparation fails or an existing output cannot be
        /// deleted.
        /// </summary>
        public override bool Convert()
        {
            _logger.Debug(DateTime.Now + " .Convert function begin");
            TrackManagers.Clear();
            BaseConverter.Init();
            Downloader.Init();
            FillOutputFileNames();

            var downloadTracksManagers = new List<TrackManager>();
            var youtubeTracks = new List<URLTrackBase>();

            // Joined output: URL tracks get download managers, local tracks go straight to the
            // converter, and one extra manager stands for the joined file with IndexInConverter 0.
            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                downloadTracksManagers = CreateDownloadTrackManagersList(out youtubeTracks);
                TrackManagers.AddRange(downloadTracksManagers);
                for (var i = 0; i < Track.Tracks.Count; i++)
                {
                    if (!(Track.Tracks[i] is URLTrack))
                    {
                        BaseConverter.Tracks.Add(Track.Tracks[i]);
                    }
                }

                var jointTrackManager = new TrackManager();
                jointTrackManager.Track = Track.Tracks[0];
                jointTrackManager.Duration = Estimator.JoinDuration;
                jointTrackManager.IndexInConverter = 0;
                jointTrackManager.FileName = Path.Combine(_discSettings.OutputDirectory, Track.Tracks[0].OutputFileName);
                jointTrackManager.Name = Path.GetFileName(jointTrackManager.FileName);
                TrackManagers.Add(jointTrackManager);
                // Math.Max keeps TotalDuration at least 1 so the Progress denominators are never
                // zero.
                BaseConverter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration), 1);
            }
            else
            {
                for (var i = 0; i < Track.Tracks.Count; i++)
                {
                    if (Track.Tracks[i] is URLTrack)
                    {
                        var trackYoutube = (Track.Tracks[i] as URLTrack);
                        youtubeTracks.Add(trackYoutube);
                        DownloadsCount++;
                        var manager = new TrackManager();
                        manager.Track = trackYoutube;
                        // -1 marks a manager with no converter entry; IndexInDownloader is its
                        // position in youtubeTracks, the list handed to Downloader.Download.
                        manager.IndexInConverter = -1;
                        manager.FileName = Path.Combine(_discSettings.OutputDirectory, trackYoutube.OutputFileName);
                        manager.Duration = trackYoutube.Duration;
                        manager.Name = trackYoutube.OutputFileName;
                        // Playlists and channels show format details built from the quality chosen
                        // for download and the loaded preset; single URL tracks show only their
                        // duration.
                        if (trackYoutube.DetectResult == URLTrackBase.DetectResultType.Playlist || trackYoutube.DetectResult == URLTrackBase.DetectResultType.Channel)
                        {
                            var preset = _discSettings.LoadPreset();
                            manager.FormatProperties = FormatProperties(Downloader.QualityInfoToDownload(trackYoutube, _discSettings), preset, trackYoutube.Duration);
                        }
                        else
                        {
                            manager.FormatProperties = TimeSpanToStringConverter.Convert(manager.Duration, false);
                        }
                        manager.IndexInDownloader = youtubeTracks.Count - 1;
                        TrackManagers.Add(manager);
                    }
                    else
                    {
                        BaseConverter.Tracks.Add(Track.Tracks[i]);
                        var manager = new TrackManager();
                        manager.Track = Track.Tracks[i];
                        // The duration passes through the microsecond converters before it is
                        // stored.
                        manager.Duration = MicroSecsToTimeSpanConverter.Convert(TimeSpanToMicroSecsConverter.Convert(Track.Tracks[i].Duration));
                        // IndexInConverter is the track's position in BaseConverter.Tracks, which
                        // TrackManagerIndexByIndexInConverter uses to map source queue entries
                        // back to managers.
                        manager.IndexInConverter = BaseConverter.Tracks.Count - 1;
                        manager.FileName = Path.Combine(_discSettings.OutputDirectory, Track.Tracks[i].OutputFileName);
                        manager.Name = Path.GetFileName(manager.FileName);
                        TrackManagers.Add(manager);
                    }
                }
                BaseConverter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(SizeEstimator.TotalDuration), 1);
            }

            BaseConverter.SlideShowTrack = SlideShowTrack;

            if (PrepareConverterToConvert(Track.Tracks.Count))
            {
                // Format details come from the converter's source queue, so they are filled here
                // unless a joined job with URL tracks is waiting on downloads.
                if (!JoinSettings.Join || Track.Tracks.Count <= 1 || youtubeTracks.Count <= 0)
                {
                    var listCount = BaseConverter.SourceQueue.Count();
                    for (var i = 0; i < listCount; i++)
                    {
                        var index = TrackManagerIndexByIndexInConverter(i);
                        TrackManagers[index].FormatProperties = FormatProperties(BaseConverter.SourceQueue[i].VideoFormat, BaseConverter.SourceQueue[i].AudioFormat, MicroSecsToTimeSpanConverter.Convert(BaseConverter.SourceQueue[i].Duration));
                    }
                }

                // An existing output file is deleted up front; if that fails, the user sees a
                // dialog and nothing starts.
                if (SettingsBase.RewriteExistenedFile)
                {
                    if (File.Exists(_discSettings.OutputPath))
                    {
                        try
                        {
                            File.Delete(_discSettings.OutputPath);
                        }
                        catch (Exception ex)
                        {
                            _logger.InfoException(_discSettings.OutputPath + " :", ex);
                            DravotoDialog.Show(QuavaLia.MsgTitleOverwriteFileFailed, String.Format(QuavaLia.MsgTextOverwriteFileFailed, _discSettings.OutputPath));
                            return false;
                        }
                    }
                }

                // Called even when the list is empty; with URL tracks, conversion input arrives
                // later through DownloadTrackManageFinishedHandler.
                Downloader.Download(youtubeTracks);

                // With no downloads, the first manager goes to EraseWaiting and conversion starts
                // at once; TrackManagers must not be empty here.
                if (youtubeTracks.Count == 0)
                {
                    TrackManagers[0].State = ProcessState.EraseWaiting;
                    BaseConverter.Convert();
                }
                return true;
            }
            return false;
        }
        #endregion

        #region PrepareConverterToConvert methods
        /// <summary>
        /// Runs the converter's preparation and reports its output-directory error in a dialog. For
        /// jobs other than a join with URL tracks, it also rejects BD ISO output above the fixed
        /// byte limit, checks free space for folder output, and creates the temp folder.
        /// </summary>
        public override bool PrepareConverterToConvert(int trackCount)
        {
            BaseConverter.SlideShowTrack = SlideShowTrack;

            long neededSize = 0;
            var containsYoutube = false;
            // Stops at the first URL track; only its presence matters.
            foreach (var track in Track.Tracks)
            {
                if (track is URLTrack)
                {
                    containsYoutube = true;
                    break;
                }
            }

            // A joined job with URL tracks skips the size, space and temp-folder checks, because
            // neededSize is computed before the downloaded tracks are in the converter.
            if (containsYoutube && JoinSettings.Join && Track.Tracks.Count > 1)
            {
                if (!BaseConverter.PrepareToConvert(trackCount, ref neededSize))
                {
                    if (BaseConverter.State == OperationState.Error)
                    {
                        switch (BaseConverter.Error)
                        {
                            case ErrorType.CanNotCreateOutputDirectory:
                                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, String.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, _discSettings.OutputDirectory));
                                break;
                        }
                    }
                    return false;
                }
            }
            else
            {
                if (!BaseConverter.PrepareToConvert(trackCount, ref neededSize))
                {
                    if (BaseConverter.State == OperationState.Error)
                    {
                        switch (BaseConverter.Error)
                        {
                            case ErrorType.CanNotCreateOutputDirectory:
                                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, String.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, _discSettings.OutputDirectory));
                                break;
                        }
                    }
                    return false;
                }
                // Only this message goes through _dialogShower; the other errors use
                // DravotoDialog.Show directly.
                if (_convertProperties.Format == "BD" && DiscSettings.BurnAction == BurnActionEnum.SaveISO && neededSize > 18253611008L)
                {
                    _dialogShower.Show(QuavaLia.MsgTitleConversionError, MiroVia.MsgOutputFileTooBig);
                    return false;
                }
                if (_discSettings.BurnAction == BurnActionEnum.SaveFolder && !Options.CheckFreeSpace(neededSize, _discSettings.OutputDirectory))
                {
                    if (SlideShowTrack == null)
                    {
                        // Required space is shown in whole MiB, e.g. neededSize 5368709120 gives
                        // 5368709120 / 1024 / 1024 = 5120.
                        DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace, (int)(neededSize / 1024 / 1024)));
                    }
                    else
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath);
                    }
                    return false;
                }

                // The temp folder is created only when no URL track is present.
                if (!containsYoutube && !CreateTempFolder(neededSize))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
