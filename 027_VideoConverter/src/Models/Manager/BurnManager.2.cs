/*
 * Coordinates one disc-output job: it builds per-track progress entries, starts URL downloads and
 * conversion, and then drives erase and burn through a lazily created burner. Downloader callbacks
 * map each download queue state onto the matching TrackManager entry, and finished downloads are
 * handed to the converter one by one. The Progress getter blends download, conversion, erase and
 * burn progress into one 0–100 value and pushes it to the Windows 7 taskbar bar on each read.
 * Convert must run PrepareConverterToConvert before it starts anything, and burner events reach
 * this class only after AddHandlerBurner has been called. Disc checks and burning are virtual
 * stubs here, so a derived manager supplies the real behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Common.DravotoDialogs;
using ConverterCommon;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using NLog;

using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using ConverterCommon.ViewModels;
using VideoConverter.Models.DownloadURL;
using Common.Presets;
using RegistrationCommon;
using System.IO;
using Common;
using MicrosoftAPI.Windows7;

using Common.XTrace;

namespace VideoConverter.Models.Manager
{
    /// <summary>
    /// Represents a base class for burn managers.
    /// </summary>
    public partial class BurnManager : ProcessManagerBase
    {
        /// <summary>
        /// Dravoto burner.
        /// </summary>
        public VideoConverter.Models.DravotoBurner Burner
        {
            get { return _burner; }
        }
        /// <summary>
        /// Settings for burning.
        /// Disc settings.
        /// </summary>
        public VideoConverter.Models.ConvertSettings.IDiscSettings DiscSettings
        {
            get { return _discSettings; }
        }
        /// <summary>
        /// Represents Percent for Finalize processing operation from Burning.
        /// </summary>
        protected Double _finalizePercent = 20;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="discSettings">link to settings manager</param>
        /// <param name="tempFolderManager">link to temporary folders manager</param>
        public BurnManager(VideoConverter.Models.ConvertSettings.IDiscSettings discSettings, IDravotoDialogShower dialogShower, ConverterCommon.Models.IOptions options, ConverterCommon.Models.ITempFolderManager tempFolderManager,
            Downloader downloader = null)
            : base(discSettings, options, downloader)
        {
            _discSettings = discSettings;
            _dialogShower = dialogShower;
            _tempFolderManager = tempFolderManager;
            // Runs after the fields are stored. It only creates the burner; no burner events are
            // wired here, so AddHandlerBurner must be called before EraseFinishedHandler or
            // BurnFinishedHandler can run.
            InitBurner();
        }

        /// <summary>
        /// Uses a new DravotoDialogShower when none is given.
        /// </summary>
        public BurnManager(VideoConverter.Models.ConvertSettings.IDiscSettings discSettings, ConverterCommon.Models.IOptions options, ConverterCommon.Models.ITempFolderManager tempFolderManager,
    Downloader downloader = null)
            : this(discSettings, new DravotoDialogShower(), options, tempFolderManager, downloader)
        {
        }
        /// <summary>
        /// Define the burner.
        /// </summary>
        public void InitBurner()
        {
            // Creates the burner only once. Later calls keep the existing instance, so handlers
            // already attached to it stay valid.
            if (_burner == null)
                _burner = DravotoBurner.CreateBurner();
        }
        /// <summary>
        /// Add burner event handlers.
        /// </summary>
        public void AddHandlerBurner()
        {           
            // Each call adds another subscription to the delegate lists. Calling it twice without
            // RemoveHandlerBurner in between makes each finish event run its handler twice.
            if (_burner != null)
            {
                _burner.EraseFinished += EraseFinishedHandler;
                _burner.BurnFinished += BurnFinishedHandler;
            }            
        }
        /// <summary>
        /// Remove burner event handlers.
        /// </summary>
        public void RemoveHandlerBurner()
        {
            if (_burner != null)
            {
                _burner.EraseFinished -= EraseFinishedHandler;
                _burner.BurnFinished -= BurnFinishedHandler;
            }  
        }
        
        /// <summary>
        /// Handler for DiscArrival event.
        /// </summary>
        public virtual void DeviceArrival(string letter){
        }
        /// <summary>
        /// Subscribes to the disc arrival event and
        /// launch burning.
        /// </summary>
        public bool BurnCopy() 
        {
            // A new DiscArrival subscription is added on every call, and this method never removes
            // it, so DeviceArrival runs once for each earlier BurnCopy call.
            VideoConverter.Views.MainView._MainView.DiscArrival += DeviceArrival;
            // The disc is checked against the converted DVD/BD output first, and that result picks
            // the burn path in the overload. The base check always returns Cancel.
            return BurnCopy(CheckDiscCompilanceToConvertedDVDBD());
        }
        /// <summary>
        /// To realize in derived class
        /// </summary>
        /// <param name="discRes">disc check result</param>
        public virtual bool BurnCopy(CheckDiscResult discRes)
        {
            // Base version does nothing and reports success; a derived manager overrides it with
            // the real burn for the given disc check result.
            return true;
        }
        /// <summary>
        /// To realize in derived class
        /// </summary>
        public virtual bool Burn()
        {
            return true;
        }
        /// <summary>
        /// To realize in derived class
        /// </summary>
        public virtual bool CheckDiscLayer()
        {
            return true;
        }
        /// <summary>
        /// To realize in derived class
        /// </summary>
        public virtual bool CheckDiscSize()
        {
            return true;
        }
        /// <summary>
        /// To realize in derived class
        /// </summary>
        public virtual bool CheckIfDiscIsInput()
        {
            // Base version answers that the blank disc is not also the input disc, so no
            // input-disc handling happens unless a derived class overrides it.
            return false;
        }
        /// <summary>
        /// Releases the opening mutex when the wait window is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void AnalogWaitingDiscPropertiesLoaded(object sender, RoutedEventArgs e)
        {
            // Static handler for the wait window's Loaded event. The release lets
            // CheckDiscPropertiesInSeparateThread continue past its WaitOne once the window is on
            // screen.
            OpeningMutex.ReleaseMutex();            
        }
        /// <summary>
        /// Calls CheckDiscProperties in burner, waits for the mutex 
        /// </summary>
        public void CheckDiscPropertiesInSeparateThread()
        {
            // The burner query runs synchronously on the calling thread. Only after it returns
            // does this method take the mutex shared with the wait window.
            _burner.CheckDiscProperties();
            OpeningMutex.WaitOne();
            if (_analogWaitingOpened)
            {
                // The wait window is a UI object, so it is closed through the application
                // dispatcher rather than from this worker thread.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new System.Threading.ThreadStart(
                        delegate
                        {
                            if (_analogWaiting != null)
                            {
                                // The Closing handler is detached before DialogResult is set, so
                                // AnalogWaitingClosing does not run for this programmatic close.
                                _analogWaiting.Closing -= AnalogWaitingClosing;
                                _analogWaiting.DialogResult = true;
                            }
                        }));
            }
            // The flag is set while the mutex is still held, so any other code that reads it under
            // the same mutex sees a consistent value.
            _tracksOpened = true;
            OpeningMutex.ReleaseMutex();
        }  
        /// <summary>
        /// To realize in derived class
        /// </summary>
        public virtual CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            // Base version always answers Cancel. Callers treat the disc as not accepted unless a
            // derived class overrides the check.
            return CheckDiscResult.Cancel;
        }

        public virtual CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            // Base version always answers Cancel, which BurnCopy passes straight on to its
            // overload.
            return CheckDiscResult.Cancel;
        }

        static BurnManager(){
            // A single logger is shared by every instance and created once for the type.
            _logger = LogManager.GetCurrentClassLogger();
        }
        #region BurnHandlers
        /// <summary>
        /// Responds to the Erase Burner EraseFinished event.
        /// </summary>
        private void EraseFinishedHandler()
        {
            _logger.Debug("EraseFinishedHandler");
            // Erase completion only writes the final erase state to the log; it does not change
            // any TrackManager or start a burn.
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
        /// <summary>
        /// Responds to the Burner BurnFinished event.
        /// </summary>
        public virtual void BurnFinishedHandler()
        {
        }
        #region downloadHandlers
        /// <summary>
        /// Called after download of a file, source no element sourceIndex
        /// </summary>
        /// <param name="sourceIndexObj">source index</param>
        public override void DownloadTrackStateChangedHandler(Object sourceIndexObj)
        {
            // The argument is a boxed int index into Downloader.DownloadSourceQueue. Any other
            // type makes this cast throw. The index is then translated to the TrackManagers
            // position of the same track.
            int sourceIndex = (int)sourceIndexObj;
            int trackIndex = TrackManagerIndexByIndexInDownloader(sourceIndex);
            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.NotSpecified:
                    // Before a state is set, a queued Detect, Download or Move already counts as
                    // extracting, so the row shows activity. Any other queued operation leaves the
                    // row Clear.
                    if (Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Detect ||
                        Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Download ||
                        Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Move)
                        TrackManagers[trackIndex].State = ProcessState.Extracting;
                    else
                        TrackManagers[trackIndex].State = ProcessState.Clear;
                    break;
                case OperationState.InProgress:
                    TrackManagers[trackIndex].State = ProcessState.Extracting;
                    break;
                case OperationState.Paused:
                    TrackManagers[trackIndex].State = ProcessState.DownloadPaused;
                    break;
                case OperationState.Finished:
                    // A finished SelectSome step keeps the row in Extracting. Detect, Download and
                    // Move become Downloaded. The final Extracted state is set only in
                    // DownloadTrackManageFinishedHandler.
                    switch (Downloader.DownloadSourceQueue[sourceIndex].Operation)
                    {
                        case DownloaderBase.OperationType.SelectSome:
                            TrackManagers[trackIndex].State = ProcessState.Extracting;
                            break;
                        case DownloaderBase.OperationType.Detect:
                        case DownloaderBase.OperationType.Download:
                        case DownloaderBase.OperationType.Move:
                            TrackManagers[trackIndex].State = ProcessState.Downloaded;
                            break;
                        default:
                            break;
                    }
                    break;
                case OperationState.Error:
                    #region on error
                    // One failed download stops the whole job. The failing row is marked, every
                    // other row still Extracting is reset to Clear, the converter is cancelled,
                    // and the last row is marked ConversionError.
                    TrackManagers[trackIndex].State = ProcessState.ExtractingError;
                    TrackManagerStateChangedCall(trackIndex);
                    for (int i = 0; i < TrackManagers.Count; i++)
                        if (TrackManagers[i].State == ProcessState.Extracting)
                        {
                            TrackManagers[i].State = ProcessState.Clear;
                            TrackManagerStateChangedCall(i);
                        }
                    BaseConverter.Cancel();
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.ConversionError;
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    #endregion
                    break;
                case OperationState.Cancelled:
                    TrackManagers[trackIndex].State = ProcessState.ConversionCanceled;
                    break;
            }
            // The download percent is copied and listeners are notified after every state,
            // including Error. The failing row is therefore notified twice in that case.
            TrackManagers[trackIndex].Percent = Downloader.DownloadSourceQueue[sourceIndex].Percent;
            TrackManagerStateChangedCall(trackIndex);
        }
        /// <summary>
        /// Notify that downloading and if any parse of a file, source no element sourceIndex, finished
        /// </summary>
        /// <param name="sourceIndexObj">source index</param>
        public override void DownloadTrackManageFinishedHandler(Object sourceIndexObj)
        {
            // Same index translation as in DownloadTrackStateChangedHandler: the boxed int points
            // into the downloader queue and is mapped to a TrackManagers row.
            int sourceIndex = (int)sourceIndexObj;
            int trackIndex = TrackManagerIndexByIndexInDownloader(sourceIndex);
            {
                // The counter goes up for every finish notice, whether it ends in success, error
                // or another state, so DownloadsFinished fires once each download has reported
                // back.
                DownloadedFileCount++;
                switch (Downloader.DownloadSourceQueue[sourceIndex].State)
                {
                    case OperationState.Finished:
                        // After this row is marked Extracted, the loop finds the download-list row
                        // and checks that every other download row is Extracted. For example, with
                        // the list at 0 and downloads at 1 and 2, the list row becomes Extracted
                        // when row 2 finishes after row 1. If several list rows exist, only the
                        // last one found is updated.
                        TrackManagers[trackIndex].State = ProcessState.Extracted;
                        bool allExtracted = true;
                        int downloadListIndex = -1;
                        for (int i = 0; i < TrackManagers.Count; i++)
                        {
                            if (TrackManagers[i].IsDownloadsList)
                                downloadListIndex = i;
                            else
                                if (TrackManagers[i].State != ProcessState.Extracted && TrackManagers[i].IsDownload)
                                allExtracted = false;
                        }
                        if (allExtracted && downloadListIndex != -1)
                            TrackManagers[downloadListIndex].State = ProcessState.Extracted;
                        Int64 test;
                        // The downloaded track is handed to the converter together with its
                        // position in Track.Tracks, so conversion order follows the user's track
                        // order. The size returned through the out value is not used.
                        BaseConverter.AddURLTrack(Downloader.DownloadSourceQueue[sourceIndex].Track, Track.Tracks.IndexOf(Downloader.DownloadSourceQueue[sourceIndex].Track), out test);
                        if (JoinSettings.Join && Track.Tracks.Count > 1)
                        {
                            // In join mode the count is refreshed from the converter's source
                            // queue after each added track, so it grows as downloads complete.
                            _toYoutubeCount = BaseConverter.SourceQueue.Count();
                        }
                        TrackManagerStateChangedCall(trackIndex);
                        if (downloadListIndex != -1)
                            TrackManagerStateChangedCall(downloadListIndex);
                        // The finished row is repositioned only after listeners have seen its
                        // Extracted state and the list row update.
                        MoveFinishedTrack(trackIndex);
                        break;
                    case OperationState.Error:
                        #region on error
                        // On error a download-list row that was still Extracting is marked
                        // ExtractingError, while ordinary rows go back to Clear. Both the
                        // converter and the remaining downloads are cancelled, and the last row
                        // reports ConversionError.
                        TrackManagers[trackIndex].State = ProcessState.ExtractingError;
                        TrackManagerStateChangedCall(trackIndex);
                        for (int i = 0; i < TrackManagers.Count; i++)
                            if (TrackManagers[i].State == ProcessState.Extracting)
                            {
                                if (TrackManagers[i].IsDownloadsList) // if download all track list operation was just in progress
                                    TrackManagers[i].State = ProcessState.ExtractingError;
                                else
                                    TrackManagers[i].State = ProcessState.Clear;
                                TrackManagerStateChangedCall(i);
                            }
                        BaseConverter.Cancel();
                        Downloader.Cancel(null);
                        TrackManagers[TrackManagers.Count - 1].State = ProcessState.ConversionError;
                        TrackManagerStateChangedCall(TrackManagers.Count - 1);
                        #endregion
                        break;
                }
                // Uses an exact match with DownloadsCount. For example, with three downloads the
                // event fires on the third notice, successful or not.
                if (DownloadsCount == DownloadedFileCount)
                    RaiseDownloadsFinished();
                UpdateDownloadListTrack();
            }
        }
        #endregion
        #endregion

        #region Converter

        /// <summary>
        /// Cancels the current operation. Handles the burning progress.
        /// </summary>
        public override void Cancel()
        {
            // While a burn, a finalization or an erase is running, only the burner is cancelled;
            // downloader and converter are left alone. Otherwise the downloader is cancelled when
            // its queue has entries, and the converter is always cancelled.
            if (_burner.BurnState == OperationState.InProgress ||
                _burner.BurnState == OperationState.Finalizing ||
                _burner.EraseState == OperationState.InProgress)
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
            // Only rows that are running, paused or not yet started become ConversionCanceled.
            // Rows already Extracted, Downloaded or in an error state keep their state.
            for (int i = 0; i < TrackManagers.Count(); ++i)
            {
                if (TrackManagers[i].State == ProcessState.InProgress ||
                    TrackManagers[i].State == ProcessState.Paused ||
                    TrackManagers[i].State == ProcessState.Clear)
                {
                    TrackManagers[i].State = ProcessState.ConversionCanceled;
                    TrackManagerStateChangedCall(i);
                }
            }
        }

        /// <summary>
        /// All terms are on a 0–100 scale. On the first disc, conversion and burning are each
        /// weighted by BaseConverter.TotalDuration (T) and downloading by Downloader.TotalDuration
        /// (D). For example, with D = 0 and conversion complete, the bar reads 100·T/(2T) = 50
        /// before burning starts. Reading this property also updates the taskbar.
        /// </summary>
        public override double Progress
        { 
            get
            {
                Double finalProgress;
                // First disc: the bar covers downloading and converting as well as the disc work.
                if (this.BurnedDiscCount == 0)
                {
                    switch (this.State)
                    {
                        case ProcessState.Erasing:
                            // During an erase, the erase part is added to the download and
                            // conversion work already done, scaled by 0.95 over the 2T + D
                            // denominator.
                            finalProgress =
                                this.EraseProgress * this.EraseMaxProgress +
                                (0.95 * (this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) /
                                (this.BaseConverter.TotalDuration * 1 + this.BaseConverter.TotalDuration * 1 + this.Downloader.TotalDuration * 1));
                            break;
                        case ProcessState.Finalization:
                            // Finalization after an erase counts a fixed 5 points for the erase,
                            // plus 95% of the download and conversion share.
                            finalProgress =
                                5 +
                                ((0.95) * (this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) /
                                (this.BaseConverter.TotalDuration * 1 + this.BaseConverter.TotalDuration * 1 + this.Downloader.TotalDuration * 1));
                            break;
                        default:
                            if (this._discSettings.BurnAction == BurnActionEnum.SaveFolder)
                            {
                                // Saving to a folder has no burn step, so the denominator drops
                                // the second T. With D = 0 and conversion complete, the result is
                                // 100.
                                finalProgress = (this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) / (this.BaseConverter.TotalDuration * 1 + this.Downloader.TotalDuration * 1);
                            }
                            else
                            {
                                // The burner has not started writing. The erased variant scales by
                                // 0.95, but unlike the burning branch it adds no 5-point offset.
                                if (this.Burner.BurnState == OperationState.NotSpecified)
                                    // no erase or erase in queue
                                    if (!this.ErasedBeforeBurning)
                                        finalProgress =
                                            (this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) /
                                            (this.BaseConverter.TotalDuration * 1 + this.BaseConverter.TotalDuration * 1 + this.Downloader.TotalDuration * 1);
                                    else  // erased
                                        finalProgress =
                                            0.95 * (this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) /
                                            (this.BaseConverter.TotalDuration * 1 + this.BaseConverter.TotalDuration * 1 + this.Downloader.TotalDuration * 1);
                                else  // burning
                                    // no erase
                                    if (!this.ErasedBeforeBurning)
                                        finalProgress =
                                            (this.BurnProgress * this.BaseConverter.TotalDuration * 1 + this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) /
                                            (this.BaseConverter.TotalDuration * 2 + this.Downloader.TotalDuration * 1);
                                    else  // erased
                                        finalProgress =
                                            5 + (0.95 * (this.BurnProgress * this.BaseConverter.TotalDuration * 1 + this.Downloader.Progress * this.Downloader.TotalDuration * 1 + this.BaseConverter.Progress * this.BaseConverter.TotalDuration * 1) /
                                            (this.BaseConverter.TotalDuration * 2 + this.Downloader.TotalDuration * 1));
                            }
                            break;
                    }
                }
                else
                    switch (this.State)
                    {
                        case ProcessState.Erasing:
                            // Later copies involve only disc work, so conversion and downloading
                            // no longer count.
                            finalProgress = this.EraseProgress * this.EraseMaxProgress;
                            break;
                        case ProcessState.Finalization:
                            finalProgress = 5;
                            break;
                        default:
                            // For later copies the burner's state alone decides the value: 0
                            // before writing, raw BurnProgress without an erase, or 5 +
                            // 0.95·BurnProgress after an erase.
                            if (this.Burner.BurnState == OperationState.NotSpecified)          // no erase or erase in queue
                                finalProgress = 0;
                            else if (!this.ErasedBeforeBurning)                                // burning
                                finalProgress = this.BurnProgress;
                            else                                                        // erased
                                finalProgress = 5 + 0.95 * this.BurnProgress;
                            break;
                    }
                // The value is clamped to 0–100 before RecalculateProgress adjusts it, and the
                // adjusted value is sent to the Windows 7 taskbar progress along with State.
                finalProgress = Math.Max(0, Math.Min(100, finalProgress));
                finalProgress = RecalculateProgress(finalProgress);
                UpdateWindows7Bar(finalProgress, State);
                return (finalProgress);
            }
        }
        public double BurnProgress { 
            get 
            {
                // With _finalizePercent at 20, writing maps the burner's 0–100 onto 0–80 and
                // finalization maps it onto 80–100. For example, 50% while writing gives 40, and
                // 50% while finalizing gives 80 + 10 = 90. Other states pass the raw value
                // through.
                switch (this._burner.BurnState)
                {
                    case OperationState.InProgress:
                        return (100 - this._finalizePercent) / 100 * this._burner.Progress;
                    case OperationState.Finalizing:
                        return (100 - this._finalizePercent + this._finalizePercent / 100 * this._burner.Progress);
                    default:
                        return this._burner.Progress;
                }
            }
        }
        public double EraseProgress
        {
            get
            {
                // A finished erase always counts as 100, whatever the burner reports. All other
                // states use the burner's raw Progress.
                switch (this._burner.EraseState)
                {
                    case OperationState.InProgress:
                        return (this._burner.Progress);
                    case OperationState.Finished:
                        return (100);
                    default:
                        return this._burner.Progress;
                }
            }
        }
        public override bool CanPause()
        {
            // Pausing is allowed only while the converter or downloader is running or paused, and
            // only when the burner has not started a burn or an erase (both still NotSpecified).
            if (((((BaseConverter.State == OperationState.InProgress || (Downloader.State == OperationState.InProgress ||
                        BaseConverter.State == OperationState.Paused)) || Downloader.State == OperationState.Paused) &&
                        Burner.BurnState == OperationState.NotSpecified) && Burner.EraseState == OperationState.NotSpecified))
            {
                return true;
            }
            else
                return false;
        }

        public override void FillOutputFileNames()
        {
            // Each track gets its title plus ".mp4", in Track.Tracks order. The list position
            // matches the track position, which the assignment loop at the end relies on.
            List<string> trackNames = new List<string>();
            trackNames.Add(Track.Tracks[0].Title + ".mp4");
            for (int i = 1; i < Track.Tracks.Count; ++i)
            {
                trackNames.Add(Track.Tracks[i].Title + ".mp4");
            }
            // Overwriting is switched off when the output path equals any input file: an audio
            // file or its image, a non-DVD-title video file, or a slide-show image or audio file.
            // This change to the shared setting lasts after the method returns.
            if (SettingsBase.RewriteExistenedFile)
            {
                foreach (Track track in ConverterCommon.Models.Tracks.Track.Tracks)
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
            // When overwriting is off, names are made unique against the output directory. This
            // also covers the case where the check above just turned it off.
            if (!SettingsBase.RewriteExistenedFile)
                trackNames = UniqueFileNames(trackNames, _discSettings.OutputDirectory);
            // The names are written back by index, so the list must have exactly one entry per
            // track.
            for (int i = 0; i < trackNames.Count; ++i)
            {
                ConverterCommon.Models.Tracks.Track.Tracks[i].OutputFileName = trackNames[i];
            }
        }
        public override bool Convert()
        {
            {
                _logger.Debug(DateTime.Now.ToString() + " .Convert function begin");
                // Rows, converter and downloader are reset before output names are filled, so
                // nothing from a previous run is carried over.
                TrackManagers.Clear();
                BaseConverter.Init();
                Downloader.Init();
                FillOutputFileNames();
                // convert begin
                List<TrackManager> downloadsListTrackManager = new List<TrackManager>();
                List<URLTrackBase> downloadTrackList = new List<URLTrackBase>();
                if (JoinSettings.Join && Track.Tracks.Count > 1)
                {
                    // join
                    // create track managers
                    downloadsListTrackManager = CreateDownloadTrackManagersList(out downloadTrackList);
                    // Join mode: download rows come from CreateDownloadTrackManagersList, non-URL
                    // tracks go straight to the converter, and a single join row for the first
                    // track represents the joined output.
                    TrackManagers.AddRange(downloadsListTrackManager);
                    for (int i = 0; i < Track.Tracks.Count; ++i)
                    {
                        if (!(Track.Tracks[i] is VideoConverter.Models.DownloadURL.URLTrack))
                            BaseConverter.Tracks.Add(ConverterCommon.Models.Tracks.Track.Tracks[i]);
                    }

                    TrackManager joinTrackManager = new TrackManager();
                    joinTrackManager.Track = Track.Tracks[0] as Track;
                    joinTrackManager.Duration = Estimator.JoinDuration;
                    joinTrackManager.IndexInConverter = 0; // first will have always trackIndex == 0;
                    joinTrackManager.FileName = Path.Combine(_discSettings.OutputDirectory, Track.Tracks[0].OutputFileName);
                    joinTrackManager.Name = Path.GetFileName(joinTrackManager.FileName);
                    TrackManagers.Add(joinTrackManager);
                    // The converter total is kept at least 1, so the Progress formulas, which
                    // divide by terms built on it, never divide by zero.
                    BaseConverter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration), 1);
                }
                else
                {
                    for (int trackIndex = 0; trackIndex < ConverterCommon.Models.Tracks.Track.Tracks.Count; trackIndex++)
                    {
                        // If the track is a local track from the URLDownloader
                        if (Track.Tracks[trackIndex] is VideoConverter.Models.DownloadURL.URLTrack)
                        {
                            // URL track: it gets a downloader slot and a row with IndexInConverter
                            // -1, because it is converted only after AddURLTrack. Its
                            // IndexInDownloader is its position in downloadTrackList.
                            VideoConverter.Models.DownloadURL.URLTrack downloadTrack = Track.Tracks[trackIndex] as VideoConverter.Models.DownloadURL.URLTrack;
                            downloadTrackList.Add(downloadTrack);
                            TrackManager downloadsTrackManager = new TrackManager();
                            downloadsTrackManager.Track = downloadTrack;
                            downloadsTrackManager.IndexInConverter = -1;
                            downloadsTrackManager.FileName = Path.Combine(_discSettings.OutputDirectory, (downloadTrack as Track).OutputFileName);
                            downloadsTrackManager.Duration = downloadTrack.Duration;
                            downloadsTrackManager.Name = (downloadTrack as Track).OutputFileName;
                            // Single music or video results show format text built from the loaded
                            // preset and the quality chosen for download. Other results show only
                            // the duration text.
                            if (downloadTrack.DetectResult == URLTrack.DetectResultType.MusicSingle ||
                                downloadTrack.DetectResult == URLTrack.DetectResultType.VideoSingle)
                            {
                                Preset currentPreset = _discSettings.LoadPreset();
                                downloadsTrackManager.FormatProperties = FormatProperties(Downloader.QualityInfoToDownload(downloadTrack, _discSettings),
                                    currentPreset, (downloadTrack as Track).Duration);
                            }
                            else
                            {
                                downloadsTrackManager.FormatProperties = TimeSpanToStringConverter.Convert(downloadsTrackManager.Duration, false);
                            }
                            // Set to the position just added to downloadTrackList, which is the
                            // index the download handlers later map back to this row.
                            downloadsTrackManager.IndexInDownloader = downloadTrackList.Count - 1;
                            TrackManagers.Add(downloadsTrackManager);
                            DownloadsCount++;
                        }
                        else
                        {
                            // Local track: it joins the converter directly. Its duration is
                            // converted to microseconds and back, and IndexInConverter is its
                            // position in BaseConverter.Tracks.
                            BaseConverter.Tracks.Add(ConverterCommon.Models.Tracks.Track.Tracks[trackIndex]);
                            TrackManager trackManager = new TrackManager();
                            trackManager.Track = ConverterCommon.Models.Tracks.Track.Tracks[trackIndex];
                            trackManager.Duration = MicroSecsToTimeSpanConverter.Convert(TimeSpanToMicroSecsConverter.Convert(ConverterCommon.Models.Tracks.Track.Tracks[trackIndex].Duration));
                            trackManager.IndexInConverter = BaseConverter.Tracks.Count - 1;
                            trackManager.FileName = Path.Combine(_discSettings.OutputDirectory, ConverterCommon.Models.Tracks.Track.Tracks[trackIndex].OutputFileName);
                            trackManager.Name = Path.GetFileName(trackManager.FileName);
                            TrackManagers.Add(trackManager);
                        }
                    }

                    BaseConverter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(SizeEstimator.TotalDuration), 1);
                }
                BaseConverter.SlideShowTrack = SlideShowTrack;
                // The preparation checks (output directory, size limit, free space, temp folder)
                // run before any file is deleted or any download starts. A failure returns false
                // with nothing started.
                if (!PrepareConverterToConvert(ConverterCommon.Models.Tracks.Track.Tracks.Count))
                    return (false);
                
                // Format text is filled from the converter queue except in join mode with
                // downloads, where the converter's sources are not yet known.
                if (!JoinSettings.Join ||
                    Track.Tracks.Count <= 1 ||
                    downloadTrackList.Count <= 0)
                {
                    for (int i = 0; i < BaseConverter.SourceQueue.Count(); i++)
                    {
                        int trackIndex = TrackManagerIndexByIndexInConverter(i);
                        TrackManagers[trackIndex].FormatProperties = FormatProperties(
                            BaseConverter.SourceQueue[i].VideoFormat,
                            BaseConverter.SourceQueue[i].AudioFormat,
                            MicroSecsToTimeSpanConverter.Convert(BaseConverter.SourceQueue[i].Duration));
                    }
                }
                // Overwriting removes the existing output first. If the delete fails, the error is
                // logged, a dialog is shown and the job is not started.
                if (SettingsBase.RewriteExistenedFile && File.Exists(_discSettings.OutputPath))
                {
                    try
                    {
                        File.Delete(_discSettings.OutputPath);
                    }
                    catch (Exception ex)
                    {
                        _logger.InfoException(_discSettings.OutputPath + " :", ex);
                        DravotoDialog.Show(QuavaLia.MsgTitleOverwriteFileFailed,
                            string.Format(QuavaLia.MsgTextOverwriteFileFailed, _discSettings.OutputPath));
                        return false;
                    }
                }
                // Downloads start even when the list is empty. With no downloads, the first row is
                // set running and conversion starts at once; otherwise conversion input arrives
                // through AddURLTrack as each download finishes.
                Downloader.Download(downloadTrackList);
                if (downloadTrackList.Count == 0)
                {
                    TrackManagers[0].State = ProcessState.InProgress;
                    BaseConverter.Convert();
                }
                RaiseConversionStartedEvent();
                return true;
                // convert end
            }
        }

        public override bool PrepareConverterToConvert(int trackCount)
        {
                BaseConverter.SlideShowTrack = SlideShowTrack;
                Int64 requiredSize;
                // defining for join
                bool containsLocalTracks = false;
                // True as soon as any track is a URLTrack; the loop stops at the first one.
                foreach (Track track in Track.Tracks)
                {
                    if (track is URLTrack)
                    {
                        containsLocalTracks = true;
                        break;
                    }
                }
                // In join mode with URL tracks only the converter's preparation runs. The size
                // limit, free-space and temp-folder checks below are not applied in that case.
                if (containsLocalTracks && JoinSettings.Join && Track.Tracks.Count > 1)
                {
                    if (!BaseConverter.PrepareToConvert(trackCount, out requiredSize))
                    {
                        if (BaseConverter.State == OperationState.Error && BaseConverter.Error == ErrorType.CanNotCreateOutputDirectory)
                        {
                            DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, _discSettings.OutputDirectory));
                        }
                        return (false);
                    }
                }
                else
                {
                    if (!BaseConverter.PrepareToConvert(trackCount, out requiredSize))
                    {
                        if (BaseConverter.State == OperationState.Error && BaseConverter.Error == ErrorType.CanNotCreateOutputDirectory)
                        {
                            DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, _discSettings.OutputDirectory));
                        }
                        return (false);
                    }
                    // For BD output saved as an ISO, any required size above 18253611008 bytes is
                    // rejected before conversion starts.
                    if (_convertProperties.Format == "BD" && DiscSettings.BurnAction == BurnActionEnum.SaveISO && requiredSize > 18253611008L)
                    {
                        _dialogShower.Show(QuavaLia.MsgTitleConversionError, MiroVia.MsgOutputFileTooBig);
                        return false;
                    }
                    // The free-space check applies only when saving to a folder. Without a slide
                    // show the message includes the required megabytes; for example, 5368709120
                    // bytes shows as 5120.
                    if (DiscSettings.BurnAction == BurnActionEnum.SaveFolder && !_tempFolderManager.CheckFreeSpace(requiredSize, _discSettings.OutputDirectory))
                    {
                        if(SlideShowTrack == null)
                        {
                            DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath +
                                ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace, (int)(requiredSize / 1024 / 1024))
                                );
                        }else
                            DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath);
                        return (false);
                    }
                    // A temp folder is created only when no URL tracks are present, and failing to
                    // create it stops the job.
                    if (!containsLocalTracks)
                    {
                        if(!CreateTempFolder(requiredSize))
                            return false;
                    }
                }
                return true;
        }
        #endregion
    }
}
