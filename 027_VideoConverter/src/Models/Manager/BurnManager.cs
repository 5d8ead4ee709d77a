/*
 * Runs a job that downloads URL tracks, converts local tracks and then burns, erases or saves the
 * result through a DravotoBurner, and shows it all as rows in TrackManagers. Convert sets output
 * names, builds one row per track (or download rows plus one joined row), checks space through
 * PrepareConverterToConvert, and then starts the downloader, and starts the converter only when
 * nothing needs downloading. The downloader's callbacks move each row's state and hand finished
 * downloads to BaseConverter. On an error they stop the other work and mark the last row. Progress
 * merges downloader, converter, erase and burn progress into one 0–100 value. The static
 * Track.Tracks list and the JoinSettings.Join flag are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConverterCommon.Models.Manager;

namespace VideoConverter.Models.Manager
{
    public partial class BurnManager : ConverterCommon.Models.Manager.ProcessManagerBase
    {
        /// <summary>
        /// Filled by InitBurner, which the constructor calls. Cancel, CanPause, Progress,
        /// BurnProgress and EraseProgress all read its BurnState, EraseState and Progress.
        /// </summary>
        public DravotoBurner Burner
        {
            get
            {
                return _burner;
            }
        }

        /// <summary>
        /// The same object that is passed to the base constructor. It supplies the output paths,
        /// the BurnAction and the preset used to build the rows.
        /// </summary>
        public VideoConverter.Models.ConvertSettings.IDiscSettings DiscSettings
        {
            get
            {
                return _discSettings;
            }
        }

        /// <summary>
        /// One logger is shared by every instance; the erase handler and Convert write debug lines
        /// to it.
        /// </summary>
        static BurnManager()
        {
            _logger = NLog.LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// _finalizePercent of 20 sets aside the last 20 points of BurnProgress for the Paused burn
        /// state. The burner is created here, but its events stay unhooked until AddHandlerBurner
        /// is called.
        /// </summary>
        public BurnManager(VideoConverter.Models.ConvertSettings.IDiscSettings discSettings, Common.DravotoDialogs.IDravotoDialogShower dialogShower, ConverterCommon.Models.IOptions options, ConverterCommon.Models.ITempFolderManager tempFolderManager, VideoConverter.Models.DownloadURL.Downloader downloader = null) : base(discSettings, options, downloader)
        {
            this._finalizePercent = 20;
            this._discSettings = discSettings;
            this._dialogShower = dialogShower;
            this._tempFolderManager = tempFolderManager;
            this.InitBurner();
        }

        /// <summary>
        /// Uses a new DravotoDialogShower for the space-limit message in PrepareConverterToConvert;
        /// the other constructor lets a different shower be passed in.
        /// </summary>
        public BurnManager(VideoConverter.Models.ConvertSettings.IDiscSettings discSettings, ConverterCommon.Models.IOptions options, ConverterCommon.Models.ITempFolderManager tempFolderManager, VideoConverter.Models.DownloadURL.Downloader downloader = null) : this(discSettings, new Common.DravotoDialogs.DravotoDialogShower(), options, tempFolderManager, downloader)
        {
        }

        /// <summary>
        /// Creates the burner only once, so a second call keeps the existing burner and any
        /// handlers already attached to it.
        /// </summary>
        public void InitBurner()
        {
            if (this._burner == null)
            {
                this._burner = DravotoBurner.CreateBurner();
            }
        }

        /// <summary>
        /// Each call adds one more subscription. Pair it with RemoveHandlerBurner, or
        /// EraseFinishedHandler and BurnFinishedHandler will run once per unmatched call.
        /// </summary>
        public void AddHandlerBurner()
        {
            if (this._burner != null)
            {
                this._burner.EraseFinished += this.EraseFinishedHandler;
                this._burner.BurnFinished += this.BurnFinishedHandler;
            }
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so calling this more times than
        /// AddHandlerBurner does no harm.
        /// </summary>
        public void RemoveHandlerBurner()
        {
            if (this._burner != null)
            {
                this._burner.EraseFinished -= this.EraseFinishedHandler;
                this._burner.BurnFinished -= this.BurnFinishedHandler;
            }
        }

        /// <summary>
        /// Called from MainView's DiscArrival once ListenToDiscArrival(true) has run; this base
        /// version ignores the drive letter.
        /// </summary>
        public virtual void DeviceArrival(string letter)
        {
        }

        /// <summary>
        /// The disc rows after the downloads (the conversion row, then the burn row) stay last: the handlers find them by
        /// position.
        /// </summary>
        protected override int RowsKeptLast
        {
            // Example: with two download rows, one downloads-list row and the joined row, this
            // returns 1.
            get { return TrackManagers.Count(t => !t.IsDownload && !t.IsDownloadsList); }
        }

        /// <summary>
        /// Hears, or stops hearing, discs arriving in the main window's drives; the window (a WPF type) is touched only
        /// once the start has shown it (HasTaskbarButton).
        /// </summary>
        protected void ListenToDiscArrival(bool listen)
        {
            if (HasTaskbarButton)
                ListenToMainViewDiscArrival(listen);
        }

        private void ListenToMainViewDiscArrival(bool listen)
        {
            // Every subscription should be matched by an unsubscription; subscribing twice makes
            // DeviceArrival run twice for each disc.
            if (listen)
                VideoConverter.Views.MainView._MainView.DiscArrival += this.DeviceArrival;
            else
                VideoConverter.Views.MainView._MainView.DiscArrival -= this.DeviceArrival;
        }

        /// <summary>
        /// A message over the main window (a WPF type, touched only when the message is shown).
        /// </summary>
        protected static void ShowOverMainView(string caption, string text)
        {
            Common.DravotoDialog.Show(VideoConverter.Views.MainView._MainView, caption, text);
        }

        /// <summary>
        /// Starts listening for discs before the compliance check so that a disc inserted while
        /// BurnCopy(discRes) runs reaches DeviceArrival. With the base methods, the result passed
        /// on is Cancel.
        /// </summary>
        public bool BurnCopy()
        {
            this.ListenToDiscArrival(true);
            return this.BurnCopy(this.CheckDiscCompilanceToConvertedDVDBD());
        }

        /// <summary>
        /// The base version accepts any result and reports success; derived classes can override
        /// it.
        /// </summary>
        public virtual bool BurnCopy(CheckDiscResult discRes)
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

        /// <summary>
        /// The base version reports that the disc in the drive is not one of the inputs.
        /// </summary>
        public virtual bool CheckIfDiscIsInput()
        {
            return false;
        }

        /// <summary>
        /// Releasing OpeningMutex here lets the WaitOne in CheckDiscPropertiesInSeparateThread
        /// continue. The calling thread must own the mutex, because a Mutex can be released only by
        /// the thread that acquired it.
        /// </summary>
        public static void AnalogWaitingDiscPropertiesLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ConverterCommon.Models.Manager.ProcessManagerBase.OpeningMutex.ReleaseMutex();
        }

        public void CheckDiscPropertiesInSeparateThread()
        {
            // Blocks this worker thread while the burner reads the disc, before any dialog is
            // touched.
            this._burner.CheckDiscProperties();
            // Waits until the thread that holds OpeningMutex releases it, so the wait dialog is
            // not closed before it has loaded.
            ConverterCommon.Models.Manager.ProcessManagerBase.OpeningMutex.WaitOne();

            if (this._analogWaitingOpened)
            {
                // Invoke runs the close on the UI thread and waits for it, because a WPF window
                // can only be changed from its dispatcher thread.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)(() =>
                {
                    if (this._analogWaiting != null)
                    {
                        // Detaching AnalogWaitingClosing first means that handler does not run
                        // when DialogResult closes the dialog here.
                        _analogWaiting.Closing -= ConverterCommon.Models.Manager.ProcessManagerBase.AnalogWaitingClosing;
                        _analogWaiting.DialogResult = true;
                    }

                }));
            }

            // Set while the mutex is still held, so any code that takes OpeningMutex afterwards
            // sees the flag already set.
            this._tracksOpened = true;
            ConverterCommon.Models.Manager.ProcessManagerBase.OpeningMutex.ReleaseMutex();
        }

        /// <summary>
        /// The base version returns Cancel, so callers take their cancel path unless a derived
        /// class overrides it.
        /// </summary>
        public virtual CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            return CheckDiscResult.Cancel;
        }

        public virtual CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            return CheckDiscResult.Cancel;
        }

        /// <summary>
        /// Only logs how the erase ended (finished, cancelled or another state); row states and
        /// progress are not changed here.
        /// </summary>
        private void EraseFinishedHandler()
        {
            _logger.Debug("EraseFinishedHandler");

            switch (this._burner.EraseState)
            {
                case ConverterCommon.Models.Manager.OperationState.Finished:
                    _logger.Debug("EraseFinishedHandler state: Erased");
                    break;
                case ConverterCommon.Models.Manager.OperationState.Cancel:
                    _logger.Debug("EraseFinishedHandler state: Cancelled");
                    break;

                default:
                    _logger.Debug("EraseFinishedHandler state: " + this._burner.EraseState.ToString());
                    break;
            }
        }

        /// <summary>
        /// Hooked by AddHandlerBurner; the base version does nothing when a burn ends.
        /// </summary>
        public virtual void BurnFinishedHandler()
        {
        }

        /// <summary>
        /// Runs on each state change of a download. sourceIndex is the position in
        /// Downloader.DownloadSourceQueue, and it is mapped to the matching TrackManagers row.
        /// </summary>
        public override void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
            var sourceIndex = (int)sourceIndexObj;
            int _convertIndex = this.TrackManagerIndexByIndexInDownloader(sourceIndex);

            switch (this.Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                // While a file downloads, its row shows Wait, because conversion of that track has
                // not started yet.
                case ConverterCommon.Models.Manager.OperationState.Working:
                    this.TrackManagers[_convertIndex].State = ProcessState.Wait;
                    break;

                case ConverterCommon.Models.Manager.OperationState.Pausing:
                    this.TrackManagers[_convertIndex].State = ProcessState.WaitingDownload;
                    break;

                // A finished Download step leaves the row waiting. Analysis, info and output-path
                // steps that finish show Analysing, because more work on that track follows.
                case ConverterCommon.Models.Manager.OperationState.Finished:
                    switch (this.Downloader.DownloadSourceQueue[sourceIndex].Operation)
                    {
                        case ConverterCommon.Models.DownloaderBase.OperationType.Download:
                            this.TrackManagers[_convertIndex].State = ProcessState.Wait;
                            break;

                        case ConverterCommon.Models.DownloaderBase.OperationType.Analization:
                        case ConverterCommon.Models.DownloaderBase.OperationType.GetInfo:
                        case ConverterCommon.Models.DownloaderBase.OperationType.SelectOutputVideoPath:
                            this.TrackManagers[_convertIndex].State = ProcessState.Analysing;
                            break;
                    }
                    break;

                // One failed download stops the whole job. The failed row shows Error, rows still
                // in Wait go back to Default, the converter is cancelled and the last row, the
                // burn row kept last by RowsKeptLast, shows ErrorConvert.
                case ConverterCommon.Models.Manager.OperationState.Error:
                    this.TrackManagers[_convertIndex].State = ProcessState.Error;

                    this.TrackManagerStateChangedCall(_convertIndex);

                    // Each reset row is reported separately, so the view refreshes every row that
                    // changed.
                    for (int i = 0; i < this.TrackManagers.Count; i++)
                    {
                        if (this.TrackManagers[i].State == ProcessState.Wait)
                        {
                            this.TrackManagers[i].State = ProcessState.Default;
                            TrackManagerStateChangedCall(i);
                        }
                    }

                    this.BaseConverter.Cancel();

                    this.TrackManagers[this.TrackManagers.Count - 1].State = ProcessState.ErrorConvert;
                    TrackManagerStateChangedCall(this.TrackManagers.Count - 1);
                    break;

                case ConverterCommon.Models.Manager.OperationState.Cancel:
                    this.TrackManagers[_convertIndex].State = ProcessState.Cancelled;
                    break;

                // A reset analysis-type step still leaves the track pending (Wait); any other step
                // returns the row to Default.
                case ConverterCommon.Models.Manager.OperationState.Default:

                    if (this.Downloader.DownloadSourceQueue[sourceIndex].Operation == ConverterCommon.Models.DownloaderBase.OperationType.Analization ||
                        this.Downloader.DownloadSourceQueue[sourceIndex].Operation == ConverterCommon.Models.DownloaderBase.OperationType.GetInfo ||
                        this.Downloader.DownloadSourceQueue[sourceIndex].Operation == ConverterCommon.Models.DownloaderBase.OperationType.SelectOutputVideoPath)
                    {
                        this.TrackManagers[_convertIndex].State = ProcessState.Wait;
                    }

                    else
                    {
                        this.TrackManagers[_convertIndex].State = ProcessState.Default;
                    }

                    break;
            }

            // Runs for every state, including Error, so the row always shows the downloader's
            // latest percent.
            this.TrackManagers[_convertIndex].Percent = this.Downloader.DownloadSourceQueue[sourceIndex].Percent;
            this.TrackManagerStateChangedCall(_convertIndex);
        }

        /// <summary>
        /// Runs once per download that ends, whether it succeeded or failed. The
        /// DownloadedFileCount increment here is what lets the DownloadsFinished check below be
        /// reached after failures too.
        /// </summary>
        public override void DownloadTrackManageFinishedHandler(object sourceIndexObj)
        {
            var sourceIndex = (int)sourceIndexObj;
            int _convertIndex = this.TrackManagerIndexByIndexInDownloader(sourceIndex);
            this.DownloadedFileCount++;

            switch (this.Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case ConverterCommon.Models.Manager.OperationState.Finished:
                    this.TrackManagers[_convertIndex].State = ProcessState.Finished;

                    // If more than one row is a downloads-list row, the loop keeps the index of
                    // the last one.
                    var finished = true;
                    var finishedDownloadListTrack = -1;

                    // The downloads-list row counts as finished only when every IsDownload row is
                    // Finished. Non-download rows are ignored.
                    for (int i = 0; i < this.TrackManagers.Count; i++)
                    {
                        if (this.TrackManagers[i].IsDownloadsList)
                        {
                            finishedDownloadListTrack = i;
                        }
                        else if (this.TrackManagers[i].State != ProcessState.Finished && this.TrackManagers[i].IsDownload)
                        {
                            finished = false;
                        }
                    }

                    if (finished && finishedDownloadListTrack != -1)
                    {
                        this.TrackManagers[finishedDownloadListTrack].State = ProcessState.Finished;
                    }

                    long outPos = 0L;
                    // The downloaded track joins the converter queue at its position in the global
                    // Track.Tracks list, so the output keeps the user's order. outPos is not read
                    // afterwards.
                    this.BaseConverter.AddURLTrack(this.Downloader.DownloadSourceQueue[sourceIndex].Track, ConverterCommon.Models.Tracks.Track.Tracks.IndexOf(this.Downloader.DownloadSourceQueue[sourceIndex].Track), out outPos);

                    // In join mode the count is refreshed from SourceQueue after each added
                    // download, so it grows by one with every finished file.
                    if (ConverterCommon.Models.ConvertSettings.JoinSettings.Join && ConverterCommon.Models.Tracks.Track.Tracks.Count > 1)
                    {
                        this._toYoutubeCount = this.BaseConverter.SourceQueue.Count();
                    }

                    TrackManagerStateChangedCall(_convertIndex);
                    if (finishedDownloadListTrack != -1)
                    {
                        this.TrackManagerStateChangedCall(finishedDownloadListTrack);
                    }

                    // Called after the state notifications, so the row is reported as Finished
                    // before MoveFinishedTrack is called with its index.
                    MoveFinishedTrack(_convertIndex);
                    break;

                // Unlike a state-change error, this path also cancels the downloader. Any
                // downloads-list row still in Wait becomes Error instead of Default.
                case ConverterCommon.Models.Manager.OperationState.Error:
                    this.TrackManagers[_convertIndex].State = ProcessState.Error;
                    TrackManagerStateChangedCall(_convertIndex);

                    for (int i = 0; i < this.TrackManagers.Count; i++)
                    {
                        if (this.TrackManagers[i].State == ProcessState.Wait)
                        {
                            if (this.TrackManagers[i].IsDownloadsList)
                            {
                                this.TrackManagers[i].State = ProcessState.Error;
                            }
                            else
                            {
                                this.TrackManagers[i].State = ProcessState.Default;
                            }

                            TrackManagerStateChangedCall(i);
                        }
                    }

                    this.BaseConverter.Cancel();

                    this.Downloader.Cancel();

                    this.TrackManagers[this.TrackManagers.Count - 1].State = ProcessState.ErrorConvert;
                    TrackManagerStateChangedCall(this.TrackManagers.Count - 1);
                    break;
            }

            // Example: with DownloadsCount 3, the third ending download (two finished, one failed)
            // raises the event once.
            if (this.DownloadsCount == this.DownloadedFileCount)
            {
                this.RaiseDownloadsFinished();
            }

            // Runs on every ending download, whatever the outcome, so the downloads-list row is
            // refreshed each time.
            this.UpdateDownloadListTrack();
        }

        /// <summary>
        /// Cancels only the stage that is running. While the burner is burning, paused or erasing,
        /// only the burner is cancelled; otherwise the downloader and converter are stopped.
        /// </summary>
        public override void Cancel()
        {
            if (this._burner.BurnState == ConverterCommon.Models.Manager.OperationState.Working ||
                this._burner.BurnState == ConverterCommon.Models.Manager.OperationState.Paused ||
                this._burner.EraseState == ConverterCommon.Models.Manager.OperationState.Working)
            {
                this._burner.Cancel();
            }
            else
            {
                // The downloader is cancelled only when its queue has items; a job with no URL
                // tracks skips it.
                if (this.Downloader.DownloadSourceQueue.Count > 0)
                {
                    this.Downloader.Cancel();
                }

                this.BaseConverter.Cancel();
            }

            // Rows that are Finished, Error or in Wait keep their state; only Converting,
            // ErrorNotSupportedFormat and Default rows become Cancelled and are reported.
            for (int i = 0; (i < this.TrackManagers.Count()); i++)
            {
                if (this.TrackManagers[i].State == ProcessState.Converting ||
                        this.TrackManagers[i].State == ProcessState.ErrorNotSupportedFormat ||
                        this.TrackManagers[i].State == ProcessState.Default
                   )
                    {
                        this.TrackManagers[i].State = ProcessState.Cancelled;
                        this.TrackManagerStateChangedCall(i);
                }
            }
        }

        /// <summary>
        /// Before the first disc is burned, conversion and download fill the first part of the
        /// scale and burning the rest. Reading this getter also pushes the value to the Windows
        /// taskbar bar.
        /// </summary>
        public override double Progress
        {
            get
            {
                double result;

                // BurnedDiscCount of 0 means the first disc, whose progress still includes
                // download and conversion.
                if (this.BurnedDiscCount == 0)
                {
                    switch (this.State)
                    {
                        case ProcessState.Erasing:
                            // The converter's duration is counted twice in the denominator, so
                            // conversion fills half of the non-download share and burning the
                            // other half. Example with Cd=100, Dd=0, Cp=100: 0.95×10000/200 =
                            // 47.5, plus the erase part.
                            result = this.EraseProgress * EraseMaxProgress + 0.95 * (this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration + this.BaseConverter.TotalDuration + this.Downloader.TotalDuration);
                            break;

                        case ProcessState.Pause:
                            // Five points are added while paused, and the rest is conversion
                            // progress scaled by 0.95.
                            result = 5.0 + 0.95 * (this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration + this.BaseConverter.TotalDuration + this.Downloader.TotalDuration);
                            break;

                        default:
                            if (this._discSettings.BurnAction == VideoConverter.Models.ConvertSettings.BurnActionEnum.SaveFolder)
                            {
                                // Saving a folder has no burn phase, so the denominator leaves out
                                // the second converter duration. Example: Cd=100 with Cp=50,
                                // Dd=100 with Dp=100 gives 15000/200 = 75.
                                result = (this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration + this.Downloader.TotalDuration);
                            }
                            else if (Burner.BurnState == ConverterCommon.Models.Manager.OperationState.Default)
                            {
                                // Until the burn starts, conversion reaches at most half of the
                                // non-download share. With an erase first, that value is scaled by
                                // 0.95.
                                if (!this.ErasedBeforeBurning)
                                    result = (this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration + this.BaseConverter.TotalDuration + this.Downloader.TotalDuration);
                                else
                                    result = 0.95 * (this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration + this.BaseConverter.TotalDuration + this.Downloader.TotalDuration);
                            }
                            else
                            {
                                // Example: Cd=100, Dd=0, Cp=100, BurnProgress=40 gives
                                // (4000+10000)/200 = 70. With an erase before burning the result
                                // is 5 + 0.95×70 = 71.5.
                                if (!this.ErasedBeforeBurning)
                                    result = (this.BurnProgress * this.BaseConverter.TotalDuration + this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration * 2.0 + this.Downloader.TotalDuration);
                                else
                                    result = 5.0 + 0.95 * (this.BurnProgress * this.BaseConverter.TotalDuration + this.Downloader.Progress * this.Downloader.TotalDuration + this.BaseConverter.Progress * this.BaseConverter.TotalDuration) / (this.BaseConverter.TotalDuration * 2.0 + this.Downloader.TotalDuration);
                            }

                            break;
                    }
                }
                else
                {
                    // For later copies there is nothing left to convert, so only the erase and
                    // burn of that disc count.
                    switch (this.State)
                    {
                        case ProcessState.Erasing:
                            result = this.EraseProgress * EraseMaxProgress;
                            break;

                        case ProcessState.Pause:
                            result = 5.0;
                            break;

                        default:
                            // A copy whose burn has not started shows 0, even after an earlier
                            // disc reached 100.
                            if (Burner.BurnState == ConverterCommon.Models.Manager.OperationState.Default)
                            {
                                result = 0;
                            }
                            else if (!this.ErasedBeforeBurning)
                                result = this.BurnProgress;
                            else
                                result = 5.0 + 0.95 * this.BurnProgress;
                            break;
                    }
                }

                // Clamped to 0..100 before base.RecalculateProgress sees the value, so any value
                // over the limit from the formulas above is cut off.
                result = Math.Max(0, Math.Min(100, result));

                result = base.RecalculateProgress(result);

                ConverterCommon.Models.Manager.ProcessManagerBase.UpdateWindows7Bar(result, this.State);
                return result;
            }
        }


        /// <summary>
        /// Gives the burner's Working progress 80 points and its Paused progress the last 20, using
        /// _finalizePercent = 20. Example with burner Progress 50: Working gives 0.8×50 = 40,
        /// Paused gives 80 + 0.2×50 = 90.
        /// </summary>
        public double BurnProgress
        {
            get
            {
                switch (this._burner.BurnState)
                {
                    case ConverterCommon.Models.Manager.OperationState.Working:
                        return (100.0 - this._finalizePercent) / 100.0 * this._burner.Progress;

                    case ConverterCommon.Models.Manager.OperationState.Paused:
                        return 100.0 - this._finalizePercent + this._finalizePercent / 100.0 * this._burner.Progress;


                    default:
                        // In any other state, including Default and Finished, the burner's raw
                        // progress is returned unscaled.
                        return this._burner.Progress;
                }
            }
        }

        /// <summary>
        /// A finished erase always reports 100, whatever the burner's progress still holds. In
        /// other states the burner's progress is returned as it is.
        /// </summary>
        public double EraseProgress
        {
            get
            {
                switch (this._burner.EraseState)
                {
                    case ConverterCommon.Models.Manager.OperationState.Working:
                        return this._burner.Progress;

                    case ConverterCommon.Models.Manager.OperationState.Finished:
                        return 100.0;

                    default:
                        return this._burner.Progress;
                }
            }
        }

        /// <summary>
        /// Pausing is allowed only while the download or conversion stage is running or pausing and
        /// the burner is neither burning nor erasing (both states Default).
        /// </summary>
        public override bool CanPause()
        {
            if (BaseConverter.State == ConverterCommon.Models.Manager.OperationState.Working ||
                this.Downloader.State == ConverterCommon.Models.Manager.OperationState.Working ||
                BaseConverter.State == ConverterCommon.Models.Manager.OperationState.Pausing ||
                this.Downloader.State == ConverterCommon.Models.Manager.OperationState.Pausing)
            {
                if (this.Burner.BurnState == ConverterCommon.Models.Manager.OperationState.Default)
                {
                    return this.Burner.EraseState == ConverterCommon.Models.Manager.OperationState.Default;
                }
            }

            return false;
        }


        /// <summary>
        /// Expects at least one track in Track.Tracks, since index 0 is read directly. Each output
        /// is named after the track title with ".mp4" added.
        /// </summary>
        public override void FillOutputFileNames()
        {
            var result = new List<string>();
            result.Add(ConverterCommon.Models.Tracks.Track.Tracks[0].Title + ".mp4");
            for (int i = 1; i < ConverterCommon.Models.Tracks.Track.Tracks.Count; i++)
            {
                result.Add(ConverterCommon.Models.Tracks.Track.Tracks[i].Title + ".mp4");
            }
            // RewriteExistenedFile is a static setting and is cleared here for good if any input
            // file is the output path. That stops the output from being deleted in Convert while
            // it is still an input.
            if (ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile)
            {
                foreach (var track in ConverterCommon.Models.Tracks.Track.Tracks)
                {
                    if (track is ConverterCommon.Models.Tracks.AudioTrack)
                    {
                        if ((track as ConverterCommon.Models.Tracks.AudioTrack).FileName == this._discSettings.OutputPath)
                        {
                            ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                        else if ((track as ConverterCommon.Models.Tracks.AudioTrack).ImageFileName == this._discSettings.OutputPath)
                        {
                            ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                    else if (track is ConverterCommon.Models.Tracks.VideoTrack)
                    {
                        // DVD title tracks are left out of this check; other video tracks are
                        // compared by FileName.
                        if (!(track is ConverterCommon.Models.Tracks.DVDTitleTrack))
                            if ((track as ConverterCommon.Models.Tracks.VideoTrack).FileName == this._discSettings.OutputPath)
                            {
                                ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile = false;
                                break;
                            }
                    }
                    else if (track is ConverterCommon.Models.Tracks.SlideShowTrack)
                    {
                        // A slideshow matches if any of its image files, or its audio file, is the
                        // output path.
                        if ((track as ConverterCommon.Models.Tracks.SlideShowTrack).ImageFileNameList.Contains(this._discSettings.OutputPath))
                        {
                            ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                        else if ((track as ConverterCommon.Models.Tracks.SlideShowTrack).AudioFileName == this._discSettings.OutputPath)
                        {
                            ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                };
            }
            // Without rewriting, the names are passed to UniqueFileNames with the output
            // directory.
            if (!ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile)
            {
                result = ConverterCommon.Models.Manager.ProcessManagerBase.UniqueFileNames(result, this._discSettings.OutputDirectory);
            }
            // Names are written back by position, so result[i] goes to Tracks[i].
            for (int i = 0; i < result.Count; i++)
            {
                ConverterCommon.Models.Tracks.Track.Tracks[i].OutputFileName = result[i];
            }
        }

        /// <summary>
        /// Builds the rows from scratch and starts the job. Returns false, with nothing started, if
        /// preparation or deleting the old output fails.
        /// </summary>
        public override bool Convert()
        {
            _logger.Debug(DateTime.Now.ToString() + " .Convert function begin");
            // Rows from a previous run are dropped, and the converter and downloader are reset,
            // before anything new is queued.
            this.TrackManagers.Clear();
            this.BaseConverter.Init();
            this.Downloader.Init();

            // Output names are needed first, because the rows below build FileName and Name from
            // Tracks[i].OutputFileName.
            this.FillOutputFileNames();

            var downloadTrackManagerList = new List<ConverterCommon.Models.Manager.ProcessManagerBase.TrackManager>();
            var urlTracks = new List<ConverterCommon.Models.Tracks.URLTrackBase>();

            // Join mode with more than one track gives the download rows followed by one row for
            // the joined output. That row is tied to converter index 0 and takes its file name
            // from the first track.
            if (ConverterCommon.Models.ConvertSettings.JoinSettings.Join && ConverterCommon.Models.Tracks.Track.Tracks.Count > 1)
            {
                downloadTrackManagerList = this.CreateDownloadTrackManagersList(out urlTracks);
                this.TrackManagers.AddRange(downloadTrackManagerList);

                for (int i = 0; i < ConverterCommon.Models.Tracks.Track.Tracks.Count; i++)
                {
                    if ((!(ConverterCommon.Models.Tracks.Track.Tracks[i] is VideoConverter.Models.DownloadURL.URLTrack)))
                    {
                        this.BaseConverter.Tracks.Add(ConverterCommon.Models.Tracks.Track.Tracks[i]);
                    }
                }

                var tm = new ConverterCommon.Models.Manager.ProcessManagerBase.TrackManager();
                tm.Track = ConverterCommon.Models.Tracks.Track.Tracks[0];
                tm.Duration = this.Estimator.JoinDuration;
                tm.IndexInConverter = 0;
                tm.FileName = System.IO.Path.Combine(this._discSettings.OutputDirectory, ConverterCommon.Models.Tracks.Track.Tracks[0].OutputFileName);
                tm.Name = System.IO.Path.GetFileName(tm.FileName);
                this.TrackManagers.Add(tm);
                // Max(…, 1) keeps TotalDuration above zero, so the Progress formulas never divide
                // by zero when the estimated duration is empty.
                this.BaseConverter.TotalDuration = Math.Max(ConverterCommon.DataConverters.TimeSpanToMicroSecsConverter.Convert(this.Estimator.JoinDuration), 1);

            }
            else
            {
                // Without join, each track gets its own row, in the order of Track.Tracks.
                for (int i = 0; i < ConverterCommon.Models.Tracks.Track.Tracks.Count; i++)
                {
                    if ((ConverterCommon.Models.Tracks.Track.Tracks[i] is VideoConverter.Models.DownloadURL.URLTrack))
                    {
                        var tr = ConverterCommon.Models.Tracks.Track.Tracks[i] as VideoConverter.Models.DownloadURL.URLTrack;
                        urlTracks.Add(tr);
                        this.DownloadsCount++;
                        var newTm = new ConverterCommon.Models.Manager.ProcessManagerBase.TrackManager();
                        newTm.Track = tr;
                        // -1 marks a row with no converter slot yet; it is tied to the downloader
                        // through IndexInDownloader.
                        newTm.IndexInConverter = -1;
                        newTm.FileName = System.IO.Path.Combine(this._discSettings.OutputDirectory, tr.OutputFileName);
                        newTm.Duration = tr.Duration;
                        newTm.Name = tr.OutputFileName;
                        // A detected URL track shows its format from the quality to download and
                        // the loaded preset. Otherwise only its duration is shown.
                        if (tr.DetectResult == ConverterCommon.Models.Tracks.URLTrackBase.DetectResultType.Ok ||
                            tr.DetectResult == ConverterCommon.Models.Tracks.URLTrackBase.DetectResultType.NeedDetectTracks)
                        {
                            var pr = _discSettings.LoadPreset();
                            newTm.FormatProperties = this.FormatProperties(this.Downloader.QualityInfoToDownload(tr, this._discSettings), pr, tr.Duration);
                        }
                        else
                        {
                            newTm.FormatProperties = ConverterCommon.DataConverters.TimeSpanToStringConverter.Convert(newTm.Duration, false);
                        }
                        // The index in urlTracks matches the index in the download queue, because
                        // Download gets urlTracks in the same order.
                        newTm.IndexInDownloader = urlTracks.Count - 1;

                        this.TrackManagers.Add(newTm);
                    }
                    else
                    {
                        this.BaseConverter.Tracks.Add(ConverterCommon.Models.Tracks.Track.Tracks[i]);
                        var newTm = new ConverterCommon.Models.Manager.ProcessManagerBase.TrackManager();
                        newTm.Track = ConverterCommon.Models.Tracks.Track.Tracks[i];
                        // The track's duration is converted to microseconds and back before being
                        // stored.
                        newTm.Duration = ConverterCommon.DataConverters.MicroSecsToTimeSpanConverter.Convert(ConverterCommon.DataConverters.TimeSpanToMicroSecsConverter.Convert(ConverterCommon.Models.Tracks.Track.Tracks[i].Duration));
                        // Points to the track just appended, so
                        // TrackManagerIndexByIndexInConverter can map converter items back to
                        // rows.
                        newTm.IndexInConverter = this.BaseConverter.Tracks.Count - 1;
                        newTm.FileName = System.IO.Path.Combine(this._discSettings.OutputDirectory, ConverterCommon.Models.Tracks.Track.Tracks[i].OutputFileName);
                        newTm.Name = System.IO.Path.GetFileName(newTm.FileName);

                        this.TrackManagers.Add(newTm);
                    }
                }

                // Uses the estimator's total duration for all tracks, kept at 1 or more like the
                // join branch.
                this.BaseConverter.TotalDuration = Math.Max(ConverterCommon.DataConverters.TimeSpanToMicroSecsConverter.Convert(ConverterCommon.Models.ConvertSettings.SizeEstimator.TotalDuration), 1);
            }

            this.BaseConverter.SlideShowTrack = ConverterCommon.Models.Manager.ProcessManagerBase.SlideShowTrack;

            // On failure, any message has already been shown inside PrepareConverterToConvert, so
            // this returns straight away.
            if (!PrepareConverterToConvert(ConverterCommon.Models.Tracks.Track.Tracks.Count))
            {
                return false;
            }

            // Converter-side format texts are filled in unless join mode has URL tracks. In that
            // case the converter's queue is filled later, as downloads finish.
            if (!ConverterCommon.Models.ConvertSettings.JoinSettings.Join || ConverterCommon.Models.Tracks.Track.Tracks.Count <= 1 || urlTracks.Count <= 0)
            {
                for (int i = 0; i < this.BaseConverter.SourceQueue.Count(); i++)
                {
                    int cIndex = TrackManagerIndexByIndexInConverter(i);
                    this.TrackManagers[cIndex].FormatProperties = this.FormatProperties(this.BaseConverter.SourceQueue[i].VideoFormat, this.BaseConverter.SourceQueue[i].AudioFormat, ConverterCommon.DataConverters.MicroSecsToTimeSpanConverter.Convert(this.BaseConverter.SourceQueue[i].Duration));
                }
            }

            // Deleting an existing output is attempted only when rewriting is still allowed after
            // FillOutputFileNames. A failed delete shows a message and stops the job.
            if (ConverterCommon.Models.ConvertSettings.SettingsBase.RewriteExistenedFile && File.Exists(this._discSettings.OutputPath))
            {
                try
                {
                    File.Delete(this._discSettings.OutputPath);
                }
                catch (Exception ex)
                {
                    _logger.InfoException(this._discSettings.OutputPath + " :", ex);

                    Common.DravotoDialog.Show(Common.QuavaLia.MsgTitleOverwriteFileFailed, string.Format(Common.QuavaLia.MsgTextOverwriteFileFailed, this._discSettings.OutputPath));
                    return false;
                }
            }

            // Called even with an empty list, so the downloader is started in both cases.
            this.Downloader.Download(urlTracks);

            // With nothing to download, conversion starts at once and the first row is marked
            // Converting. Otherwise the downloader's finish handler hands each file to the
            // converter with AddURLTrack.
            if (urlTracks.Count == 0)
            {
                this.TrackManagers[0].State = ProcessState.Converting;
                this.BaseConverter.Convert();
            }

            RaiseConversionStartedEvent();
            return true;
        }

        /// <summary>
        /// Asks the converter how much space is needed and checks the limits that apply to the
        /// chosen BurnAction. Each failure shows its own message and returns false.
        /// </summary>
        public override bool PrepareConverterToConvert(int trackCount)
        {
            this.BaseConverter.SlideShowTrack = ConverterCommon.Models.Manager.ProcessManagerBase.SlideShowTrack;
            long needFreeSpase = 0;
            var urltrackfind = false;
            // Stops at the first URL track; one is enough to choose the join branch.
            foreach (var track in ConverterCommon.Models.Tracks.Track.Tracks)
            {
                if (track is VideoConverter.Models.DownloadURL.URLTrack)
                {
                    urltrackfind = true;
                    break;
                }
            }

            // In join mode with URL tracks only the converter's own preparation is checked. The
            // size, free-space and temp-folder steps are skipped.
            if (urltrackfind && ConverterCommon.Models.ConvertSettings.JoinSettings.Join && ConverterCommon.Models.Tracks.Track.Tracks.Count > 1)
            {
                if (!this.BaseConverter.PrepareToConvert(trackCount, ref needFreeSpase))
                {
                    if (this.BaseConverter.State == ConverterCommon.Models.Manager.OperationState.Error && this.BaseConverter.Error == ConverterCommon.Models.ErrorType.CanNotCreateOutputDirectory)
                    {
                        Common.DravotoDialog.Show(Common.QuavaLia.MsgTitleConversionError, string.Format(Common.QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, this._discSettings.OutputDirectory));
                    }
                    return false;
                }
            }
            else
            {
                if (!this.BaseConverter.PrepareToConvert(trackCount, ref needFreeSpase))
                {
                    if (this.BaseConverter.State == ConverterCommon.Models.Manager.OperationState.Error && this.BaseConverter.Error == ConverterCommon.Models.ErrorType.CanNotCreateOutputDirectory)
                    {
                        Common.DravotoDialog.Show(Common.QuavaLia.MsgTitleConversionError, string.Format(Common.QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, this._discSettings.OutputDirectory));
                    }
                    return false;
                }

                // A Blu-ray ISO larger than 17 GiB (17×1024³ = 18,253,611,008 bytes) is refused.
                if (this.ConvertProperties.Format == "BD" && DiscSettings.BurnAction == VideoConverter.Models.ConvertSettings.BurnActionEnum.SaveISO)
                {
                    if (needFreeSpase > 17L * 1024 * 1024 * 1024)
                    {
                        this._dialogShower.Show(Common.QuavaLia.MsgTitleConversionError, MiroVia.MsgOutputFileTooBig);
                        return false;
                    }
                }

                // Only SaveFolder checks free space in the output directory here.
                if (this._discSettings.BurnAction == VideoConverter.Models.ConvertSettings.BurnActionEnum.SaveFolder)
                {
                    if (!this._tempFolderManager.CheckFreeSpace(needFreeSpase, this._discSettings.OutputDirectory))
                    {
                        // The required size is shown in MiB, for example 5 GiB gives 5120.
                        // Slideshow jobs get the message without a size.
                        if (ConverterCommon.Models.Manager.ProcessManagerBase.SlideShowTrack == null)
                        {
                            Common.DravotoDialog.Show(Common.QuavaLia.MsgTitleNoFreeSpace, Common.QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + string.Format(Common.QuavaLia.MsgTextRequiredFreeSpace, (int)(needFreeSpase / 1024 / 1024)));
                        }
                        else
                        {
                            Common.DravotoDialog.Show(Common.QuavaLia.MsgTitleNoFreeSpace, Common.QuavaLia.MsgTextNoFreeSpaceOnOutputPath);
                        }

                        return false;
                    }
                }

                // The temp folder is created here only when there are no URL tracks, using the
                // space estimate from PrepareToConvert.
                if (!urltrackfind)
                {
                    if (!CreateTempFolder(needFreeSpase)) return false;
                }
            }

            return true;
        }
    }
}
