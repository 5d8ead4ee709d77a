/*
 * Runs a job that downloads URL tracks, converts local and downloaded tracks, and then burns the
 * result to a disc or saves it to a folder, while keeping one TrackManager row per item up to
 * date. Convert resets both engines, names the outputs, builds the rows, prepares the converter
 * and starts the downloader. Downloader callbacks then turn download states into row states and
 * hand each finished download to the converter. The burner is created once in the constructor, but
 * its finish events fire here only after AddHandlerBurner. Progress blends download, conversion,
 * erase and burn progress, weighted by each engine's total duration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using ValriNo.TrackDownloaderLib;
using WelroTo;
using ElnoRia;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using Common;
using Common.Presets;

using Player.ViewModels;

using VideoConverter.Views;
using CommonSF = Common.QuavaLia;
using Track = ConverterCommon.Models.Track;
using VideoConverter.Models;

namespace VideoConverter.Models
{
    /// <summary>
    /// Burn and disc-check steps are virtual and return fixed defaults here; the download, cancel,
    /// naming and progress logic is concrete.
    /// </summary>
    public class BurnManager : ProcessManagerBase
    {
        /// <summary>
        /// Weight of the erase step in Progress: EraseProgress (0..100) times 0.05 gives 0..5
        /// points. For example, erase at 60 adds 3, and the Burning state then starts from a flat
        /// 5.
        /// </summary>
        public const double EraseMaxProgress = 0.05;
        public const double BurnCoeff = 1;
        private DravotoBurner _burner;

        /// <summary>
        /// Chooses the Progress formula. When true, the first 5 points are reserved for erasing and
        /// everything else is scaled by 0.95.
        /// </summary>
        public bool ErasedBeforeBurning = false;

        private DiscSettings _discSettings;
        public DravotoBurner Burner
        {
            get { return _burner; }
        }

        public bool DiscIsInput { get; set; }
        /// <summary>
        /// When nonzero, Progress ignores download and conversion and reports only the erase and
        /// burn of the current disc.
        /// </summary>
        public int BurnedDiscCount { get; set; }

        public DiscSettings DiscSettings
        {
            get { return _discSettings; }
        }

        /// <summary>
        /// Share of the burn bar given to the Canceling phase. With 20, a burner progress of 50
        /// reads 40 while Working and 80 + 0.2 * 50 = 90 while Canceling.
        /// </summary>
        protected double _finalizePercent = 20;

        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stores the settings and creates the burner, but does not subscribe to its events;
        /// AddHandlerBurner does that.
        /// </summary>
        public BurnManager(DiscSettings discSettings, Downloader downloader = null)
            : base(discSettings, downloader)
        {
            _discSettings = discSettings;
            InitBurner();
        }

        /// <summary>
        /// Creates the burner only when none exists, so repeated calls keep the same instance.
        /// </summary>
        public void InitBurner()
        {
            if (_burner == null)
            {
                _burner = DravotoBurner.CreateBurner();
            }
        }

        /// <summary>
        /// Each call adds another subscription, so calls must pair with RemoveHandlerBurner or the
        /// handlers run more than once. Removal works because delegates to the same instance method
        /// compare equal.
        /// </summary>
        public void AddHandlerBurner()
        {
            if (_burner != null)
            {
                _burner.EraseFinished += new DravotoBurner.ProcessFinishedHandler(EraseFinishedHandler);
                _burner.BurnFinished += new DravotoBurner.ProcessFinishedHandler(BurnFinishedHandler);
            }
        }

        public void RemoveHandlerBurner()
        {
            if (_burner != null)
            {
                _burner.EraseFinished -= new DravotoBurner.ProcessFinishedHandler(EraseFinishedHandler);
                _burner.BurnFinished -= new DravotoBurner.ProcessFinishedHandler(BurnFinishedHandler);
            }
        }

        /// <summary>
        /// Empty hook; BurnCopy attaches it to the main view's DiscArrival event.
        /// </summary>
        public virtual void DeviceArrival(string letter)
        {
        }

        public bool BurnCopy()
        {
            // The DiscArrival subscription is added on every call to this overload. The disc check
            // that follows returns Cancel in this class.
            VideoConverter.Views.MainView._MainView.DiscArrival += DeviceArrival;
            return BurnCopy(CheckDiscCompilanceToConvertedDVDBD());
        }

        /// <summary>
        /// Default burn steps and disc checks do nothing: they report success, or report that the
        /// disc is not the input.
        /// </summary>
        public virtual bool BurnCopy(BurnManager.CheckDiscResult discRes)
        {
            return true;
        }

        public virtual bool Burn()
        {
            return true;
        }

        public virtual bool CheckDiscLayer()
        {
            return true;
        }

        public virtual bool CheckDiscSize()
        {
            return true;
        }

        public virtual bool CheckIfDiscIsInput()
        {
            return false;
        }

        /// <summary>
        /// Releases OpeningMutex when the waiting window has loaded. Mutex.ReleaseMutex throws if
        /// the calling thread does not own the mutex, so this must run on the thread that acquired
        /// it.
        /// </summary>
        public static void AnalogWaitingDiscPropertiesLoaded(object sender, RoutedEventArgs e)
        {
            ProcessManagerBase.OpeningMutex.ReleaseMutex();
        }

        /// <summary>
        /// Asks the burner to check disc properties, then holds OpeningMutex while it closes the
        /// waiting dialog and sets _tracksOpened, so those steps don't interleave with other
        /// holders of the mutex.
        /// </summary>
        public void CheckDiscPropertiesInSeparateThread()
        {
            _burner.CheckDiscProperties();
            ProcessManagerBase.OpeningMutex.WaitOne();

            if (_analogWaitingOpened)
            {
                // WPF windows belong to the UI thread, so the dialog is closed through the
                // dispatcher. Invoke blocks until the close has run.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    if (_analogWaiting != null)
                    {
                        // The Closing handler is detached first, so it does not run when the
                        // window closes because DialogResult is set.
                        _analogWaiting.Closing -= ProcessManagerBase.AnalogWaitingClosing;
                        _analogWaiting.DialogResult = true;
                    }
                });
            }

            _tracksOpened = true;
            ProcessManagerBase.OpeningMutex.ReleaseMutex();
        }

        /// <summary>
        /// Base checks always answer Cancel.
        /// </summary>
        public virtual BurnManager.CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            return CheckDiscResult.Cancel;
        }

        public virtual BurnManager.CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            return CheckDiscResult.Cancel;
        }


        /// <summary>
        /// Only logs the final erase state; erase progress is read through EraseProgress instead.
        /// </summary>
        private void EraseFinishedHandler()
        {
            _logger.Debug("EraseFinishedHandler");
            
            switch (_burner.EraseState)
            {
                case OperationState.Complete:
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

        public virtual void BurnFinishedHandler()
        {
        }
        #region Downloader Event Handlers
        /// <summary>
        /// The argument is a boxed int index into Downloader.DownloadSourceQueue; unboxing throws
        /// if it is anything else. The index is mapped to a row, and after the switch the row's
        /// percent is copied and a change notice is raised for every state.
        /// </summary>
        public override void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int index = TrackManagerIndexByIndexInDownloader(sourceIndex);

            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.Working:
                    TrackManagers[index].State = ProcessState.Preparing;
                    break;

                case OperationState.Paused:
                    TrackManagers[index].State = ProcessState.Paused;
                    break;

                // Complete here ends one stage only: detection leaves the row Preparing, and
                // download, post-processing or conversion leaves it Downloading. Finished is set
                // in DownloadTrackManageFinishedHandler.
                case OperationState.Complete:
                    switch (Downloader.DownloadSourceQueue[sourceIndex].Operation)
                    {
                        case DownloaderBase.OperationType.Detecting:
                            TrackManagers[index].State = ProcessState.Preparing;
                            break;
                        case DownloaderBase.OperationType.Downloading:
                            TrackManagers[index].State = ProcessState.Downloading;
                            break;
                        case DownloaderBase.OperationType.PostProcessing:
                        case DownloaderBase.OperationType.Converting:
                            TrackManagers[index].State = ProcessState.Downloading;
                            break;
                    }
                    break;
                // One failed source stops the whole job. Every row still Preparing becomes Stop,
                // the converter is cancelled, and the last row in the list is marked Cancelled.
                case OperationState.Error:
                    TrackManagers[index].State = ProcessState.Error;
                    TrackManagerStateChangedCall(index);
                    for (int i = 0; i < TrackManagers.Count; i++)
                    {
                        if (TrackManagers[i].State == ProcessState.Preparing)
                        {
                            TrackManagers[i].State = ProcessState.Stop;
                            TrackManagerStateChangedCall(i);
                        }
                    }
                    BaseConverter.Cancel();
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.Cancelled;
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
                case OperationState.Cancelled:
                    TrackManagers[index].State = ProcessState.Cancel;
                    break;
                // A queued source whose next operation is downloading, converting or
                // post-processing shows as Preparing; any other pending operation shows as Stop.
                case OperationState.NotStarted:
                    if ((Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Downloading)
                        || (Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Converting)
                        || (Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.PostProcessing))
                    {
                        TrackManagers[index].State = ProcessState.Preparing;
                    }
                    else
                    {
                        TrackManagers[index].State = ProcessState.Stop;
                    }
                    break;
            }
            TrackManagers[index].Percent = Downloader.DownloadSourceQueue[sourceIndex].Percent;
            TrackManagerStateChangedCall(index);
        }

        /// <summary>
        /// DownloadedFileCount counts every finished source, whether it succeeded or failed.
        /// </summary>
        public override void DownloadTrackManageFinishedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int index = TrackManagerIndexByIndexInDownloader(sourceIndex);
            DownloadedFileCount++;
            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.Complete:
                    TrackManagers[index].State = ProcessState.Finished;

                    long duration;
                    bool isFinishDownload = true;

                    int downloadListIndex = -1;
                    // Finds the download-list row (if several exist, the last one wins) and checks
                    // that every other download row is Finished. For rows [list, A Finished, B
                    // Downloading], isFinishDownload ends false and the list row is left as is.
                    for (int i = 0; i < TrackManagers.Count; i++)
                    {
                        if (TrackManagers[i].IsDownloadsList)
                        {
                            downloadListIndex = i;
                        }
                        else if ((TrackManagers[i].State != ProcessState.Finished)
                           && TrackManagers[i].IsDownload)
                        {
                            isFinishDownload = false;
                        }
                    }

                    if ((isFinishDownload) && (downloadListIndex != -1))
                    {
                        TrackManagers[downloadListIndex].State = ProcessState.Finished;
                    }

                    // Hands the finished track to the converter together with its position in
                    // Track.Tracks, so converter order follows the original track order.
                    BaseConverter.AddURLTrack(Downloader.DownloadSourceQueue[sourceIndex].Track,
                                Track.Tracks.IndexOf(Downloader.DownloadSourceQueue[sourceIndex].Track),
                                out duration);

                    // In join mode with several tracks, the count is refreshed after each track is
                    // added to the converter queue.
                    if ((JoinSettings.Join) && (Track.Tracks.Count > 1))
                    {
                        _toYoutubeCount = BaseConverter.SourceQueue.Count();
                    } TrackManagerStateChangedCall(index);
                    if (downloadListIndex != -1)
                    {
                        TrackManagerStateChangedCall(downloadListIndex);
                    }

                    MoveFinishedTrack(index);
                    break;

                // Unlike the state handler, a Preparing download-list row becomes Error rather
                // than Stop, and the downloader is cancelled along with the converter.
                case OperationState.Error:
                    TrackManagers[index].State = ProcessState.Error;
                    TrackManagerStateChangedCall(index);
                    for (int i = 0; i < TrackManagers.Count; i++)
                    {
                        if (TrackManagers[i].State == ProcessState.Preparing)
                        {
                            if(TrackManagers[i].IsDownloadsList)
                            {
                                TrackManagers[i].State = ProcessState.Error;
                            }
                            else
                            {
                                TrackManagers[i].State = ProcessState.Stop;
                            }
                            TrackManagerStateChangedCall(i);
                        }
                    }
                    BaseConverter.Cancel();
                    base.Downloader.Cancel(null);
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.Cancelled;
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
            }
            // Runs for every outcome, including states the switch leaves alone.
            UpdateDownloadListTrack();
        }
        #endregion Downloader Event Handlers
        /// <summary>
        /// While the burner is burning, canceling or erasing, only the burner is cancelled.
        /// Otherwise the downloader (if its queue is not empty) and the converter are. In either
        /// case, rows that are waiting, paused or stopped are marked Cancel; rows in other states
        /// keep their state.
        /// </summary>
        public override void Cancel()
        {
            if ((_burner.BurnState == OperationState.Working)
                || (_burner.BurnState == OperationState.Canceling)
                || (_burner.EraseState == OperationState.Working))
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

            for (int i = 0; i < TrackManagers.Count(); i++)
            {
                if ((TrackManagers[i].State == ProcessState.Waitig)
                    || (TrackManagers[i].State == ProcessState.Pause)
                    || (TrackManagers[i].State == ProcessState.Stop))
                {
                    TrackManagers[i].State = ProcessState.Cancel;
                    TrackManagerStateChangedCall(i);
                }
            }
        }

        /// <summary>
        /// Values are percentages. Before the first disc, converter duration appears twice in the
        /// denominator: once for conversion and once for the burn step, which weights BurnProgress
        /// by converter duration. Example: downloader duration 0, converter duration 100,
        /// conversion at 100 and burn at 50 gives (5000 + 10000) / 200 = 75.
        /// </summary>
        public override double Progress
        {
            get
            {
                double progress;
                if (BurnedDiscCount == 0)
                {
                    switch (this.State)
                    {
                        case ProcessState.Erasing:
                            // Example: erase at 40 with conversion at 100 of duration 100 and no
                            // downloads gives 2 + 0.95 * 10000 / 200 = 49.5.
                            progress = (EraseProgress * EraseMaxProgress
                             +  0.95
                               * (Downloader.Progress * Downloader.TotalDuration + BaseConverter.Progress * BaseConverter.TotalDuration)
                               / (BaseConverter.TotalDuration + BaseConverter.TotalDuration + Downloader.TotalDuration));
                            break;
                        case ProcessState.Burning:
                            progress = 5
                            + 0.95 * (Downloader.Progress * Downloader.TotalDuration + BaseConverter.Progress * BaseConverter.TotalDuration)
                               / (BaseConverter.TotalDuration + BaseConverter.TotalDuration + Downloader.TotalDuration);
                            break;
                        default:
                            // Saving to a folder has no burn share, so converter duration is
                            // counted once; conversion at 100 then reads 100.
                            if (_discSettings.BurnAction == DiscSettings.BurnActionEnum.SaveFolder)
                            {
                                progress = (Downloader.Progress * Downloader.TotalDuration + BaseConverter.Progress * BaseConverter.TotalDuration)
                                /(BaseConverter.TotalDuration + Downloader.TotalDuration);
                            }
                            else
                                if (Burner.BurnState == OperationState.NotStarted)
                                {
                                    if (!ErasedBeforeBurning)
                                    {
                                        progress = (Downloader.Progress * Downloader.TotalDuration + BaseConverter.Progress * BaseConverter.TotalDuration)
                                        /
                                        (BaseConverter.TotalDuration + BaseConverter.TotalDuration + Downloader.TotalDuration);
                                    }
                                    else
                                    {
                                        progress = 0.95   * (Downloader.Progress * Downloader.TotalDuration + BaseConverter.Progress * BaseConverter.TotalDuration)
                                                      / (BaseConverter.TotalDuration + BaseConverter.TotalDuration + Downloader.TotalDuration);
                                    }
                                }
                                else
                                {
                                    if (!ErasedBeforeBurning)
                                    {
                                        progress = (BurnProgress * BaseConverter.TotalDuration
                                                    + Downloader.Progress * Downloader.TotalDuration
                                                    + BaseConverter.Progress * BaseConverter.TotalDuration)
                                        /
                                        (BaseConverter.TotalDuration + BaseConverter.TotalDuration + Downloader.TotalDuration);
                                    }
                                    else
                                    {
                                        progress = 5
                                                +
                                                0.95     * (BurnProgress * BaseConverter.TotalDuration
                                                    + Downloader.Progress * Downloader.TotalDuration
                                                    + BaseConverter.Progress * BaseConverter.TotalDuration)
                                        /
                                        (BaseConverter.TotalDuration + BaseConverter.TotalDuration + Downloader.TotalDuration);
                                    }
                                }
                            break;
                    }
                }
                else
                {
                    switch (this.State)
                    {
                        case ProcessState.Erasing:
                            progress = (EraseProgress * EraseMaxProgress);
                            break;
                        case ProcessState.Burning:
                            progress = 5;
                            break;
                        default:
                            if (Burner.BurnState == OperationState.NotStarted)
                            {
                                progress = 0;
                            }
                            else
                            {
                                if (!ErasedBeforeBurning)
                                {
                                    progress = BurnProgress;
                                }
                                else
                                {
                                    progress = 5 + 0.95 * BurnProgress;
                                }
                            }
                            break;
                    }
                }
                // Clamped to 0..100. Every read of this property also updates the taskbar
                // progress.
                progress = Math.Max(0, Math.Min(100, progress));
                
                ProcessManagerBase.UpdateWindows7Bar(progress, State);
                return progress;
            }
        }

        /// <summary>
        /// Working maps burner progress onto 0..80 and Canceling onto 80..100 (with
        /// _finalizePercent at 20). Every other state passes the burner value through unchanged.
        /// </summary>
        public double BurnProgress
        {
            get
            {
                switch (_burner.BurnState)
                {
                    case OperationState.Working:
                        return (100 - _finalizePercent) / 100 * _burner.Progress;
                    case OperationState.Canceling:
                        return 100 - _finalizePercent + _finalizePercent / 100 * _burner.Progress;
                }

                return _burner.Progress;
            }
        }

        /// <summary>
        /// Complete is pinned at 100; every other erase state reports the burner's shared progress
        /// value.
        /// </summary>
        public double EraseProgress
        {
            get
            {
                switch (_burner.EraseState)
                {
                    case OperationState.Working:
                        return _burner.Progress;
                    case OperationState.Complete:
                        return 100;
                }

                return _burner.Progress;
            }
        }

        /// <summary>
        /// Pausing is allowed only while downloading or converting is running or paused, and only
        /// before the burner has started erasing or burning.
        /// </summary>
        public override bool CanPause()
        {
            if (((BaseConverter.State == OperationState.Working) || (Downloader.State == OperationState.Working)
                || (BaseConverter.State == OperationState.Paused) || (Downloader.State == OperationState.Paused))
                && (Burner.BurnState == OperationState.NotStarted) && (Burner.EraseState == OperationState.NotStarted))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Gives each track the name Title + ".mp4", in track order. Indexing element 0 requires at
        /// least one track.
        /// </summary>
        public override void FillOutputFileNames()
        {
            List<string> fileNames = new List<string>();

            fileNames.Add(Track.Tracks[0].Title + ".mp4");
            for (int i = 1; i < Track.Tracks.Count; i++)
            {
                fileNames.Add(Track.Tracks[i].Title + ".mp4");
            }

            // If any input file (audio, audio image, video other than DVD title, slide-show image
            // or slide-show audio) is the output path itself, the shared overwrite setting is
            // switched off. Convert deletes the output path only while that setting is on, so this
            // keeps an input from being deleted.
            if (SettingsBase.RewriteExistenedFile)
            {
                foreach (Track track in Track.Tracks)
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
                    else if (track is VideoTrack && !(track is DVDTitleTrack))
                    {
                        if ((track as VideoTrack).FileName == _discSettings.OutputPath)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                    else if (track is SlideShowTrack)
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

            // With overwriting off, the list goes through UniqueFileNames for the output directory
            // before names are assigned.
            if (!SettingsBase.RewriteExistenedFile)
            {
                fileNames = ProcessManagerBase.UniqueFileNames(fileNames, _discSettings.OutputDirectory);
            }

            // Names are assigned by position, which relies on the list still holding one entry per
            // track in the same order.
            for (int i = 0; i < fileNames.Count; i++)
            {
                Track.Tracks[i].OutputFileName = fileNames[i];
            }
        }

        /// <summary>
        /// Clears the rows, resets converter and downloader, and names outputs before any rows are
        /// built. Rows refer to their work through IndexInConverter and IndexInDownloader, and -1
        /// marks a row that has no converter entry.
        /// </summary>
        public override bool Convert()
        {
            _logger.Debug(DateTime.Now + " .Convert function begin");
            TrackManagers.Clear();
            BaseConverter.Init();
            Downloader.Init();

            FillOutputFileNames();

            List<TrackManager> downloadList = new List<TrackManager>();
            List<URLTrackBase> urlList = new List<URLTrackBase>();

            // Join mode with several tracks: download rows come from
            // CreateDownloadTrackManagersList, non-URL tracks go to the converter, and one extra
            // row stands for the joined output, using the first track's file name and the join
            // duration.
            if ((JoinSettings.Join) && (Track.Tracks.Count > 1))
            {
                downloadList = CreateDownloadTrackManagersList(out urlList);
                TrackManagers.AddRange(downloadList);
                for (int i = 0; i < Track.Tracks.Count; i++)
                {
                    if (!(Track.Tracks[i] is URLTrack))
                    {
                        BaseConverter.Tracks.Add(Track.Tracks[i]);
                    }
                }
                TrackManager manager = new TrackManager();
                manager.Track = Track.Tracks[0];
                manager.Duration = SettingsBase.JoinDuration;
                manager.IndexInConverter = 0;
                manager.FileName = System.IO.Path.Combine(_discSettings.OutputDirectory, Track.Tracks[0].OutputFileName);
                manager.Name = System.IO.Path.GetFileName(manager.FileName);
                TrackManagers.Add(manager);
                // Clamped to at least 1 so the duration denominators in Progress are never zero.
                BaseConverter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(SettingsBase.JoinDuration), 1);
            }
            else
            {
                for (int i = 0; i < Track.Tracks.Count; i++)
                {
                    // A URL track gets a row whose IndexInDownloader is its position in urlList;
                    // for the third URL track that is 2.
                    if (Track.Tracks[i] is URLTrack)
                    {
                        URLTrack track = Track.Tracks[i] as URLTrack;
                        urlList.Add(track);
                        DownloadsCount++;
                        TrackManager manager = new TrackManager();
                        manager.Track = track;
                        manager.IndexInConverter = -1;
                        manager.FileName = System.IO.Path.Combine(_discSettings.OutputDirectory, track.OutputFileName);
                        manager.Duration = track.Duration;
                        manager.Name = track.OutputFileName;
                        
                        // Tracks that were detected get format text built from the chosen download
                        // quality and the loaded preset; any other track shows only its duration.
                        if ((track.DetectResult == URLTrackBase.DetectResultType.Success) || 
                            (track.DetectResult == URLTrackBase.DetectResultType.ShowForm))
                        {
                            Preset preset = _discSettings.LoadPreset();
                            manager.FormatProperties = FormatProperties(
                                Downloader.QualityInfoToDownload(track, _discSettings),
                                preset,
                                track.Duration);
                        }
                        else
                        {
                            manager.FormatProperties = TimeSpanToStringConverter.Convert(manager.Duration);
                        }
                        manager.IndexInDownloader = urlList.Count - 1;

                        TrackManagers.Add(manager);
                    }
                    else
                    {
                        // A local track's IndexInConverter is its position in
                        // BaseConverter.Tracks, which skips URL tracks; for local, URL, local it
                        // is 0, -1, 1.
                        BaseConverter.Tracks.Add(Track.Tracks[i]);
                        TrackManager manager = new TrackManager();
                        manager.Track = Track.Tracks[i];
                        manager.Duration = MicroSecsToTimeSpanConverter.Convert(TimeSpanToMicroSecsConverter.Convert(Track.Tracks[i].Duration));
                        manager.IndexInConverter = BaseConverter.Tracks.Count - 1;
                        manager.FileName = System.IO.Path.Combine(_discSettings.OutputDirectory, Track.Tracks[i].OutputFileName);
                        manager.Name = System.IO.Path.GetFileName(manager.FileName);
                        TrackManagers.Add(manager);
                    }
                }
                BaseConverter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(SettingsBase.TotalDuration), 1);
            }

            BaseConverter.SlideShowTrack = ProcessManagerBase.SlideShowTrack;
            // On failure the downloader is never started; PrepareConverterToConvert shows any
            // dialog itself.
            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                return false;
            }

            // Format text comes from the prepared converter queue, except in join mode with URL
            // tracks, where downloaded tracks join the queue later through AddURLTrack.
            if (!((JoinSettings.Join) && (Track.Tracks.Count > 1)) || (urlList.Count <= 0))
            {
                for (int i = 0; i < BaseConverter.SourceQueue.Count(); i++)
                {
                    int trackManagerIndex = TrackManagerIndexByIndexInConverter(i);
                    TrackManagers[trackManagerIndex].FormatProperties = FormatProperties(BaseConverter.SourceQueue[i].VideoFormat,
                        BaseConverter.SourceQueue[i].AudioFormat,
                        MicroSecsToTimeSpanConverter.Convert(BaseConverter.SourceQueue[i].Duration));
                }
            }

            // When overwriting, the old output is deleted up front; if that fails, the error is
            // logged, a dialog is shown and the job does not start.
            if (SettingsBase.RewriteExistenedFile && File.Exists(_discSettings.OutputPath))
            {
                try
                {
                    File.Delete(_discSettings.OutputPath);
                }
                catch (Exception exc)
                {
                    _logger.InfoException(_discSettings.OutputPath + " :", exc);
                    DravotoDialog.Show(QuavaLia.MsgTitleOverwriteFileFailed, string.Format(QuavaLia.MsgTextOverwriteFileFailed, _discSettings.OutputPath));
                    return false;
                }
            }

            // The downloader is called even with an empty list. Conversion starts here only when
            // there are no URL tracks, with the first row set to waiting.
            Downloader.Download(urlList);
            
            if (urlList.Count == 0)
            {
                TrackManagers[0].State = ProcessState.Waitig;
                BaseConverter.Convert();
            }
            return true;
        }


        /// <summary>
        /// Prepares the converter and returns false after showing a dialog when it cannot start. It
        /// also computes the bytes the conversion needs.
        /// </summary>
        public override bool PrepareConverterToConvert(int trackCount)
        {
            if ((ProcessManagerBase.SlideShowTrack != null) && (!ProcessManagerBase.SlideShowTrack.IsSizeCalculating)
                && (ProcessManagerBase.SlideShowTrack.VideoFormat.Width > 0) && (ProcessManagerBase.SlideShowTrack.VideoFormat.Height > 0))
            { }

            BaseConverter.SlideShowTrack = SlideShowTrack;
            long bytesNeededForConversion = 0;

            // True as soon as any track is a URL track.
            bool haveURLTracks = false;
            foreach (Track track in Track.Tracks)
            {
                if (track is URLTrack)
                {
                    haveURLTracks = true;
                    break;
                }
            }

            // Join mode with URL tracks only prepares the converter; the free-space check and temp
            // folder below are skipped on this path.
            if (haveURLTracks && (JoinSettings.Join) && (Track.Tracks.Count > 1))
            {
                if (!BaseConverter.PrepareToConvert(trackCount, ref bytesNeededForConversion))
                {
                    if (BaseConverter.State == OperationState.Error)
                    {
                        switch (BaseConverter.Error)
                        {
                            case ConverterBase.ErrorType.CanNotCreateOutputDirectory:
                                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory,
                                                        _discSettings.OutputDirectory));
                                break;
                        }
                    }
                    return false;
                }


            }
            else
            {
                if (!BaseConverter.PrepareToConvert(trackCount, ref bytesNeededForConversion))
                {
                    if (BaseConverter.State == OperationState.Error)
                    {
                        switch (BaseConverter.Error)
                        {
                            case ConverterBase.ErrorType.CanNotCreateOutputDirectory:
                                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory,
                                                        _discSettings.OutputDirectory));
                                break;
                        }
                    }
                    return false;

                }

                #region check free space

                // Free space is checked only when saving to a folder. The required size is shown
                // in whole megabytes by integer division: 3,500,000,000 bytes gives 3337.
                if (_discSettings.BurnAction == DiscSettings.BurnActionEnum.SaveFolder && !Options.CheckFreeSpace(bytesNeededForConversion, _discSettings.OutputDirectory))
                {
                    // The required-size figure is added to the message only when there is no slide
                    // show.
                    if (ProcessManagerBase.SlideShowTrack == null)
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath +
                                                                                ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace,
                                                                                                        (int)(bytesNeededForConversion / 1024 / 1024)));

                    }
                    else
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath);
                    }

                    return false;
                }

                // The temp folder is created only when there are no URL tracks; if that fails, the
                // job stops.
                if (!haveURLTracks)
                {
                    if (!CreateTempFolder(bytesNeededForConversion))
                    {
                        return false;
                    }
                }

                #endregion check free space
            }
            return true;
        }

        /// <summary>
        /// Answer of the disc checks, passed to BurnCopy; the base checks return Cancel.
        /// </summary>
        public enum CheckDiscResult
        {
            Empty,
            Erase,
            Cancel
        }
    }
}
