/*
 * Runs one Blu-ray job. Tracks from URLs are downloaded, the other tracks are converted by a
 * BDConverter, and the result is then burned to disc, written as an ISO image, or saved to a
 * folder. Burn() builds the TrackManagers rows that the UI shows, in a fixed order: download rows,
 * then one conversion row, then, when burning, one disc row. The converter event handlers use that
 * order to find their row. The disc checks run a detection worker thread while a waiting window
 * may be shown. Their prompt loops then call themselves again until the medium is usable or the
 * user cancels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Common;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Manager.ProcessManagerBase;
using ConverterCommon.Models.MiddleChains.Strategy;
using ConverterCommon.Models.Tracks;
using ElnoRia;
using Dravoto.CustomControls;
using Dravoto.Themes;
using DravotoBurner;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Converter;
using VideoConverter.Models.DownloadURL;
using VideoConverter.ViewModels.SettingsViewModels;
using VideoConverter.Views;
using AnalogWaiting = Dravoto.CustomControls.AnalogWaiting;

namespace VideoConverter.Models.Manager
{
    /// <summary>
    /// Subclass of BurnManager for Blu-ray output. The base class provides Burner, Downloader,
    /// TrackManagers, the dialog fields and the shared counters used here.
    /// </summary>
    public class BDBurnManager : BurnManager
    {
        #region Fields

        /// <summary>
        /// The same settings object is passed to the base class and to the BDConverter. It supplies
        /// the burn action, drive, output paths and disc size, and the disc checks write DiscSize
        /// back into it.
        /// </summary>
        private readonly BDSettings _BDSettings;

        #endregion

        #region Properties

        public BDSettings BDSettings
        {
            get { return _BDSettings; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// The downloader is optional here and goes straight to the base constructor. The converter
        /// is created from the same settings instance, and its three events are routed to the
        /// handlers below so that conversion progress reaches the track rows.
        /// </summary>
        public BDBurnManager(BDSettings bdSettings, Common.Features.IBusinessFeature videoBrandingFeature, LogoJoiner logoJoiner, Downloader downloader = null) : base(bdSettings, downloader)
        {
            _BDSettings = bdSettings;
            // One BDConverter instance is stored in both BaseConverter and Converter, so
            // base-class code and this class act on the same conversion.
            BaseConverter = Converter = new BDConverter(_BDSettings, videoBrandingFeature, logoJoiner);
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        #endregion

        #region Many Methods

        /// <summary>
        /// Handler for disc arrival, attached to MainView.DiscArrival while a prompt waits for a
        /// disc. It reads the new disc's properties and closes the open prompt with Retry, so the
        /// waiting ShowDravotoDialog call returns Retry and the caller checks again. Any exception
        /// is swallowed so the event source never sees it.
        /// </summary>
        public override void DeviceArrival(string letter)
        {
            try
            {
                // CurrentDrive is upper-cased but letter is not, so only an upper-case letter
                // matches. For example, "e:\" becomes "E:\", which starts with "E" but not with
                // "e". Nothing happens unless a prompt is held in _dravotoDialog.
                if (_BDSettings.CurrentDrive.ToUpper().StartsWith(letter) && _dravotoDialog != null)
                {
                    Burner.CheckDiscProperties();
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Retry);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false after showing an error when Options cannot create a temp folder of the
        /// requested size. The required size is shown in whole megabytes by integer division:
        /// 5,000,000,000 bytes / 1024 / 1024 = 4768.
        /// </summary>
        public override bool CreateTempFolder(long sizeInBytes)
        {

            if (Options.Instance.CreateTempFolder(sizeInBytes, true, null) == null)
            {
                DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder, QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts one more copy on a new disc from the last converted output. Empty burns straight
        /// away and Erase wipes the disc first. Any other check result returns false and does not
        /// touch the burner.
        /// </summary>
        public override bool BurnCopy(CheckDiscResult discRes)
        {
            switch (discRes)
            {
                case CheckDiscResult.Empty:
                    // Re-initialised for the drive with the flag false, the same value Burn()
                    // passes for a disc burn, as opposed to the true used for an ISO target.
                    Burner.Init(Burner.ProjectType, _BDSettings.CurrentDrive, false);
                    Burner.Burn(Converter.SourceQueue.Last().OutputPath, _BDSettings.DiscName);
                    TrackManagers.Last().State = ProcessState.DiscCopySection;
                    // The copy number is BurnedDiscCount + 1, so after one finished disc the row
                    // is labelled as copy 2. The first disc keeps the name it already has.
                    if (BurnedDiscCount > 0)
                    {
                        TrackManagers.Last().Name = Burner.DiscProperties +
                                                    " (" + String.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    }
                    // The last row is the disc row, so it is the one whose change is announced.
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;
                case CheckDiscResult.Erase:
                    Burner.Init(Burner.ProjectType, _BDSettings.CurrentDrive, false);
                    Burner.Erase();
                    TrackManagers.Last().State = ProcessState.BurningErasingDisc;
                    if (BurnedDiscCount > 0)
                    {
                        TrackManagers.Last().Name = Burner.DiscProperties +
                                                    " (" + String.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    }
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Entry point for a whole job. Every per-job counter and flag is reset and the rows are
        /// rebuilt, so the method can run again on the same manager. It returns false, after
        /// Dispose, when preparation fails, ISO free space is short, or the disc check is
        /// cancelled. When URL tracks exist, this method only starts the download, and
        /// DownloaderDetectionFinished later starts the conversion.
        /// </summary>
        public override bool Burn()
        {
            Init();
            DownloadedFileCount = 0;
            DownloadsCount = 0;
            FillOutputFileNames();
            BurnedDiscCount = 0;
            ErasedBeforeBurning = false;
            DiscIsInput = false;

            // Rows must be cleared before the download rows are added. The later index maths
            // (Count - 1, Count - 2, index 0) depends on this list holding exactly this job's
            // rows.
            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();

            List<URLTrackBase> urlTrackList;
            var downloadList = CreateDownloadTrackManagersList(out urlTrackList);
            TrackManagers.AddRange(downloadList);

            // URL tracks are handled only through the download rows built above. Every other track
            // goes to the converter, in the order it appears in Track.Tracks.
            for (int i = 0; i < Track.Tracks.Count; i++)
                if (!(Track.Tracks[i] is URLTrackBase))
                    Converter.Tracks.Add(Track.Tracks[i]);

            // burnedDrive is the target given to Burner.Init: the drive for Burn, the ISO path for
            // SaveISO, and it stays empty for SaveFolder. The project type is always BluRay here.
            var saveSettingsToJson = false;
            var burnedDrive = "";
            var projectType = BurnProjectType.BluRay;
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    burnedDrive = _BDSettings.CurrentDrive;
                    break;
                case BurnActionEnum.SaveISO:
                    saveSettingsToJson = true;
                    burnedDrive = _BDSettings.OutputPath;
                    // When overwriting is off and the ISO already exists, the first free numbered
                    // name in OutputDirectory is used. For example, if "Movie.iso" and "Movie
                    // (1).iso" exist, the target becomes "Movie (2).iso".
                    if (!SettingsBase.RewriteExistenedFile && File.Exists(_BDSettings.OutputPath))
                    {
                        var fileName = Path.GetFileNameWithoutExtension(_BDSettings.OutputPath);
                        var index = 1;
                        while (File.Exists(Path.Combine(_BDSettings.OutputDirectory, fileName + " (" + index + ").iso")))
                        {
                            index++;
                        }
                        burnedDrive = Path.Combine(_BDSettings.OutputDirectory, fileName + " (" + index + ").iso");
                    }
                    break;
            }
            Burner.Init(projectType, burnedDrive, saveSettingsToJson);

            // On failure the job is disposed before returning, so nothing started above is left
            // running.
            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                Dispose();
                return false;
            }

            // Only ISO output checks free space on the output directory at this point, using the
            // converter's estimated size.
            if (_BDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                var totalSizeInBytes = Converter.SizeInBytes;
                if (!Options.CheckFreeSpace(totalSizeInBytes, _BDSettings.OutputDirectory))
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace, totalSizeInBytes / 1024 / 1024));
                    Dispose();
                    return false;
                }
            }


            // This is the conversion row. Its duration is the joined duration only when joining is
            // on and there is more than one track; otherwise it is the total duration.
            var trackManager = new TrackManager();
            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                trackManager.Duration = Estimator.JoinDuration;
            }
            else
            {
                trackManager.Duration = SizeEstimator.TotalDuration;
            }

            trackManager.Name = _BDSettings.DiscName;
            // IndexInConverter 0 is how TrackManagerIndexByIndexInConverter finds this row when
            // the converter reports source index 0.
            trackManager.IndexInConverter = 0;
            TrackManagers.Add(trackManager);



            // The arrival handler is attached before the disc check so that a disc inserted while
            // a prompt is open closes that prompt with Retry. For Burn it is detached once the
            // check returns.
            MainView._MainView.DiscArrival += DeviceArrival;
            // Starts as Cancel, so any burn action not listed below aborts the job. The two save
            // actions need no disc and go straight to Empty.
            var checkDiscResult = CheckDiscResult.Cancel;
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    checkDiscResult = CheckDiscCompilanceToConvertProperties();
                    MainView._MainView.DiscArrival -= DeviceArrival;
                    break;
                case BurnActionEnum.SaveFolder:
                    trackManager.FileName = _BDSettings.OutputPath;
                    checkDiscResult = CheckDiscResult.Empty;
                    break;
                case BurnActionEnum.SaveISO:
                    trackManager.FileName = _BDSettings.OutputPath;
                    checkDiscResult = CheckDiscResult.Empty;
                    break;
            }

            if (checkDiscResult == CheckDiscResult.Cancel)
            {
                Dispose();
                return false;
            }

            // Set only after the disc check, which can change _BDSettings.DiscSize and recompute
            // output properties.
            trackManager.FormatProperties = _BDSettings.OutputProperties;

            // Only a disc burn gets a final disc row. Its indexes are -1, so it never matches a
            // converter, downloader or uploader index. This is why the converter handlers use
            // Count - 2 for Burn.
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
            {
                trackManager = new TrackManager();
                // When a source is read from the burn drive, no blank disc has been inspected yet.
                // The row is named from the chosen layer entry in the view model instead of from
                // the burner's disc properties.
                if (DiscIsInput == true)
                {
                    trackManager.Name = ConvertPropertiesViewModel.DiscLayers[ConvertPropertiesViewModel.DiscLayerIndex];
                }
                else
                {
                    trackManager.Name = Burner.DiscProperties;
                }
                trackManager.FormatProperties = _BDSettings.Drives[_BDSettings.DriveIndex];
                trackManager.IndexInUploader = trackManager.IndexInConverter = trackManager.IndexInDownloader = -1;
                TrackManagers.Add(trackManager);
            }

            // The download is started even with an empty list. With no URL tracks there are no
            // download rows, so TrackManagers[0] is the conversion row and conversion can start at
            // once.
            Downloader.Download(urlTrackList);
            if (urlTrackList.Count == 0)
            {
                TrackManagers[0].State = ProcessState.ConvertingConversion;
                Converter.Convert();
            }
            return true;
        }

        /// <summary>
        /// Decides whether the inserted medium's size suits the size in the settings. Equal sizes
        /// pass. Otherwise a double-layer medium passes for any setting, a standard medium fails,
        /// and any other medium size fails. For example, settings DoubleLayer with a standard disc
        /// gives false, while settings Standard with a double-layer disc gives true.
        /// </summary>
        public override bool CheckDiscLayer()
        {
            double totalSize = 0;

            bool isCorrect = false;

            if (_BDSettings.DiscSize == Burner.DiscSize)
            {
                isCorrect = true;
            }
            else
            {
                switch (Burner.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        isCorrect = true;
                        break;
                    case DiscSettings.DiscSizes.BDStandard:
                        if (_BDSettings.DiscSize == DiscSettings.DiscSizes.BDStandard)
                        {
                            isCorrect = true;
                        }
                        else
                        {
                            isCorrect = false;
                        }
                        break;
                }
            }

            _logger.Debug("TotalSize = " + totalSize);
            return isCorrect;
        }

        /// <summary>
        /// Compares the converter's estimated output size with the capacity of the detected medium.
        /// A medium size other than standard or double layer is not limited and returns true.
        /// </summary>
        public override bool CheckDiscSize()
        {
            switch (Burner.DiscSize)
            {
                case DiscSettings.DiscSizes.BDStandard:
                    return BDSettings.StandardBDSize >= Converter.SizeInBytes;
                case DiscSettings.DiscSizes.BDDoubleLayer:
                    return BDSettings.DoubleLayerBDSize >= Converter.SizeInBytes;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true when any source is read from the burn drive. This is done by comparing the
        /// upper-cased first character of CurrentDrive with the start of each source path. For
        /// example, CurrentDrive "e:\" gives "E", which matches "E:\Movies\a.mkv". An empty
        /// CurrentDrive makes Substring throw.
        /// </summary>
        public override bool CheckIfDiscIsInput()
        {
            var drive = _BDSettings.CurrentDrive.Substring(0, 1).ToUpper();
            _logger.Debug("drive letter: " + drive);
            foreach (Track track in Track.Tracks)
            {
                // The type tests run in this order and only the first match is checked. For slide
                // shows only a non-blank audio file name is compared. Track types not listed here
                // are ignored.
                if (track is DVDTitleTrack)
                {
                    if ((track as DVDTitleTrack).DVDFolder.ToUpper().StartsWith(drive))
                    {
                        return true;
                    }
                }
                else if (track is VideoTrack)
                {
                    if ((track as VideoTrack).FileName.ToUpper().StartsWith(drive))
                    {
                        return true;
                    }
                }
                else if (track is AudioTrack)
                {
                    if ((track as AudioTrack).FileName.ToUpper().StartsWith(drive))
                    {
                        return true;
                    }
                }
                else if (track is SlideShowTrack)
                {
                    if (!string.IsNullOrWhiteSpace((track as SlideShowTrack).AudioFileName) && (track as SlideShowTrack).AudioFileName.ToUpper().StartsWith(drive))
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Checks the disc in the drive before conversion and returns Empty (burn as is), Erase
        /// (wipe first) or Cancel. Each Retry-style answer calls this method again, so the whole
        /// detection runs from the start and repeated retries nest deeper calls. It may change the
        /// disc size in the settings, lock or unlock the tray, and format the disc.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            // A movie that cannot fit any output quality is refused before any disc work.
            if (_BDSettings.DiscQuality == DiscSettings.DiscQualities.CanNotWrite)
            {
                DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, QuavaLia.MsgTextBDTooLongMovie, DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                return CheckDiscResult.Cancel;
            }

            // If a source is on the burn drive, the disc cannot be checked yet. The tray is locked
            // and Empty is returned, and the real check runs after conversion through
            // CheckDiscCompilanceToConvertedDVDBD.
            DiscIsInput = CheckIfDiscIsInput();
            if (DiscIsInput == true)
            {
                Burner.LockMedium(true);
                return CheckDiscResult.Empty;
            }

            // Both flags are reset before the worker starts, because the worker and the waiting
            // window coordinate through them.
            _tracksOpened = false;
            _analogWaitingOpened = false;
            var thread = new Thread(CheckDiscPropertiesInSeparateThread);
            // The worker gets the caller's UI culture so that culture-dependent lookups on it
            // match the UI thread.
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();

            // Polls up to seven times at 100 ms, about 0.7 s, so a fast detection skips the
            // waiting window entirely.
            for (int i = 0; !_tracksOpened && i < 7; i++)
            {
                Thread.Sleep(100);
            }

            // Holding OpeningMutex while _tracksOpened is re-read keeps the decision to open the
            // window in step with the worker. Only the branch that skips the window releases it
            // here.
            OpeningMutex.WaitOne();
            if (!_tracksOpened)
            {
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme((System.Windows.Controls.ContentControl)_analogWaiting, "BlueGreen");
                _analogWaiting.InitializeStyle();
                ((AnalogWaiting)_analogWaiting).Text = QuavaLia.DiscDetectingDots;
                ((Window)_analogWaiting).ShowInTaskbar = false;
                ((AnalogWaiting)_analogWaiting).CanCancel = false;
                ((AnalogWaiting)_analogWaiting).AllowsShowAnimation = false;
                ((AnalogWaiting)_analogWaiting).AllowsHideAnimation = false;
                ((Window)_analogWaiting).WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The window is owned by the first active window, or by the main window if none is
                // active, so CenterOwner places it over what the user is looking at.
                Window window = Application.Current.MainWindow;
                foreach (Window fWindow in Application.Current.Windows)
                {
                    if (fWindow.IsActive == true)
                    {
                        window = fWindow;
                        break;
                    }
                }
                ((Window)_analogWaiting).Owner = window;

                ((FrameworkElement)_analogWaiting).Loaded += AnalogWaitingDiscPropertiesLoaded;

                ((Window)_analogWaiting).Closing += AnalogWaitingClosing;
                // Set before ShowDialog because ShowDialog blocks until the window closes.
                _analogWaitingOpened = true;
                ((Window)_analogWaiting).ShowDialog();
            }
            else
            {
                OpeningMutex.ReleaseMutex();
            }
            // Join ensures the worker has finished, so Burner's disc type and state read below are
            // final.
            thread.Join();

            // Cleared on every pass. Only the rewritable-disc branches set it again.
            ErasedBeforeBurning = false;
            // A missing disc or an unknown state shows an insert prompt. Cancel ends the check,
            // and any other result, including Retry set by DeviceArrival when a disc arrives, runs
            // the check again.
            if (Burner.CurrentDiscType == DravotoBurner.DiscType.Missing || Burner.CurrentDiscState == DiscState.Unknown)
            {
                // Any prompt already open is closed with Cancel before a new one replaces it in
                // _dravotoDialog.
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }
                _dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleDriveIsEmpty,
                    String.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.OK, DravotoDialogIcon.Warning);



                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                return CheckDiscCompilanceToConvertProperties();
            }
            // A disc of another type is treated like a missing one: prompt, then cancel or check
            // again.
            if (Burner.CurrentDiscType != DravotoBurner.DiscType.BluRay)
            {
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }
                _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNotDVD, "BD-R/RE"),
                    String.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.OK, DravotoDialogIcon.Warning);



                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                return CheckDiscCompilanceToConvertProperties();
            }

            switch (Burner.CurrentDiscState)
            {
                case DiscState.Empty:
                    {
                        // On a blank disc whose size fits, the detected size is written into the
                        // settings, the formats are refreshed, the tray is locked, and a prompt
                        // still held from an earlier pass is closed with Retry.
                        if (CheckDiscLayer())
                        {
                            _BDSettings.DiscSize = Burner.DiscSize;
                            _BDSettings.UpdateDiscFormats();
                            Burner.LockMedium(true);
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Retry);
                            }
                            return CheckDiscResult.Empty;
                        }
                        else
                        {
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                            }
                            // On a size mismatch, OK or Cancel ends the check. Custom3 adopts the
                            // disc's size, recomputes the output properties and proceeds as Empty.
                            // Any other result checks again.
                            _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, "Blu-ray"),
                                MiroVia.MsgTextWrongBluRayMediaType,
                                DravotoDialogButton.Cancel, DravotoDialogIcon.Warning);
                            DravotoDialogResult result = _dravotoDialog.ShowDravotoDialog();
                            switch (result)
                            {
                                case DravotoDialogResult.OK:
                                case DravotoDialogResult.Cancel:
                                    return CheckDiscResult.Cancel;
                                case DravotoDialogResult.Custom3:
                                    _BDSettings.DiscSize = Burner.DiscSize;
                                    ConvertPropertiesViewModel.CalculateOutputBDProperties();
                                    return CheckDiscResult.Empty;
                                default:
                                    return CheckDiscCompilanceToConvertProperties();
                            }
                        }
                    }
                // A written non-rewritable disc can never be used, so the user can only replace it
                // or cancel.
                case DiscState.FullR:
                    if (_dravotoDialog != null)
                    {
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    }
                    _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNonRewritable, "Blu-ray"), QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" +
                        String.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        return CheckDiscResult.Cancel;
                    }
                    return CheckDiscCompilanceToConvertProperties();
                // On a rewritable disc holding data whose size fits, the tray is locked and the
                // user is asked to erase it. Only a Retry result counts as consent; any other
                // answer unlocks the tray and cancels.
                case DiscState.FullRW:
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);
                        if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1], QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.YesNo, DravotoDialogIcon.Information) == DravotoDialogResult.Retry)
                        {
                            // The settings are updated and ErasedBeforeBurning is set, so later
                            // steps wipe the disc before writing.
                            _BDSettings.DiscSize = Burner.DiscSize;
                            _BDSettings.UpdateDiscFormats();
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Retry);
                            }
                            ErasedBeforeBurning = true;
                            return CheckDiscResult.Erase;
                        }
                        else
                        {
                            Burner.LockMedium(false);
                            return CheckDiscResult.Cancel;
                        }
                    }
                    else
                    {
                        // Same mismatch prompt as for a blank disc, but Custom3 returns Erase with
                        // ErasedBeforeBurning set, because this disc still holds data.
                        if (_dravotoDialog != null)
                        {
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        }
                        _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, "Blu-ray"),
                            MiroVia.MsgTextWrongBluRayMediaType,
                                DravotoDialogButton.Cancel, DravotoDialogIcon.Warning);
                        DravotoDialogResult result = _dravotoDialog.ShowDravotoDialog();
                        switch (result)
                        {
                            case DravotoDialogResult.OK:
                            case DravotoDialogResult.Cancel:
                                return CheckDiscResult.Cancel;
                            case DravotoDialogResult.Custom3:
                                _BDSettings.DiscSize = Burner.DiscSize;
                                ConvertPropertiesViewModel.CalculateOutputBDProperties();
                                ErasedBeforeBurning = true;
                                return CheckDiscResult.Erase;
                            default:
                                return CheckDiscCompilanceToConvertProperties();
                        }
                    }
                // A disc that needs formatting is locked and the user is asked. Cancel unlocks and
                // ends the check.
                case DiscState.NeedFormat:
                    if (_dravotoDialog != null)
                    {
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    }
                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleFormatDisc, String.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.YesNo, DravotoDialogIcon.Warning);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    // Every window except the main view is disabled while FormatDisc runs and
                    // enabled again afterwards. The tray is unlocked in both outcomes.
                    foreach (Window fWindow in Application.Current.Windows)
                    {
                        if (fWindow != MainView._MainView)
                        {
                            fWindow.IsEnabled = false;
                        }
                    }
                    var formatResult = Burner.FormatDisc();
                    foreach (Window fWindow in Application.Current.Windows)
                    {
                        if (fWindow != MainView._MainView)
                        {
                            fWindow.IsEnabled = true;
                        }
                    }
                    Burner.LockMedium(false);
                    // A successful format runs the whole check again on the freshly formatted
                    // disc. Error, Cancel and any other result end the check.
                    switch (formatResult)
                    {
                        case FormatDiscResult.OK:
                            return CheckDiscCompilanceToConvertProperties();
                        case FormatDiscResult.Error:
                        case FormatDiscResult.Cancel:
                            return CheckDiscResult.Cancel;
                        default:
                            return CheckDiscResult.Cancel;
                    }
                default:
                    return CheckDiscResult.Cancel;
            }
        }

        /// <summary>
        /// Disc check used after conversion, when a source had been read from the burn drive. It
        /// differs from the pre-conversion check in three ways. It does not look for input discs, a
        /// blank disc is judged by CheckDiscSize against the converted size, and an Erase result
        /// does not set ErasedBeforeBurning, which the caller sets from the result. Retries call
        /// this method again.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            var strBluRay = "Blu-ray";
            var strBDR_RE = "BD-R/RE";
            if (_BDSettings.DiscQuality == DiscSettings.DiscQualities.CanNotWrite)
            {
                DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, QuavaLia.MsgTextBDTooLongMovie, DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                return CheckDiscResult.Cancel;
            }

            // Same detection sequence as the pre-conversion check: worker thread, a poll of about
            // 0.7 s, then the waiting window only if the worker has not yet reported.
            _tracksOpened = false;
            _analogWaitingOpened = false;
            var thread = new Thread(CheckDiscPropertiesInSeparateThread);
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();

            for (int i = 0; !_tracksOpened && i < 7; i++)
            {
                Thread.Sleep(100);
            }



            // Only the branch that skips the window releases OpeningMutex here, as in the
            // pre-conversion check.
            OpeningMutex.WaitOne();
            if (!_tracksOpened)
            {
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme((System.Windows.Controls.ContentControl)_analogWaiting, "BlueGreen");
                _analogWaiting.InitializeStyle();
                ((AnalogWaiting)_analogWaiting).Text = QuavaLia.DiscDetectingDots;
                ((Window)_analogWaiting).ShowInTaskbar = false;
                ((AnalogWaiting)_analogWaiting).CanCancel = false;
                ((AnalogWaiting)_analogWaiting).AllowsShowAnimation = false;
                ((AnalogWaiting)_analogWaiting).AllowsHideAnimation = false;
                ((Window)_analogWaiting).WindowStartupLocation = WindowStartupLocation.CenterOwner;
                Window window = Application.Current.MainWindow;
                foreach (Window fWindow in Application.Current.Windows)
                {
                    if (fWindow.IsActive == true)
                    {
                        window = fWindow;
                        break;
                    }
                }
                ((Window)_analogWaiting).Owner = window;

                ((FrameworkElement)_analogWaiting).Loaded += AnalogWaitingDiscPropertiesLoaded;

                ((Window)_analogWaiting).Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;

                ((Window)_analogWaiting).ShowDialog();

            }
            else
            {
                OpeningMutex.ReleaseMutex();
            }
            // The worker is joined before the disc type and state are read.
            thread.Join();

            ErasedBeforeBurning = false;
            // A missing disc or an unknown state prompts for a disc. Cancel ends the check and any
            // other result checks again.
            if (Burner.CurrentDiscType == DravotoBurner.DiscType.Missing || Burner.CurrentDiscState == DiscState.Unknown)
            {
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }
                _dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleDriveIsEmpty,
                    String.Format(QuavaLia.MsgTextInsertWritableDVD, strBluRay), DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                return CheckDiscCompilanceToConvertedDVDBD();
            }
            // A non-Blu-ray disc gets the same prompt-or-recheck pattern.
            if (Burner.CurrentDiscType != DravotoBurner.DiscType.BluRay)
            {
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }
                _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNotDVD, strBDR_RE),
                    String.Format(QuavaLia.MsgTextInsertWritableDVD, strBluRay), DravotoDialogButton.OK, DravotoDialogIcon.Warning);



                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                return CheckDiscCompilanceToConvertedDVDBD();
            }
            switch (Burner.CurrentDiscState)
            {
                case DiscState.Empty:
                    {
                        // A blank disc passes when the converted output fits its capacity. The
                        // tray is then locked and any earlier prompt is closed with Retry.
                        if (CheckDiscSize())
                        {
                            Burner.LockMedium(true);
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Retry);
                            }
                            return CheckDiscResult.Empty;
                        }
                        else
                        {
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                            }
                            // The misfit prompt: OK or Cancel ends the check, Custom3 adopts the
                            // disc size and proceeds as Empty, and any other result checks again.
                            _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, strBluRay),
                                MiroVia.MsgTextWrongBluRayMediaType,
                                                DravotoDialogButton.Cancel, DravotoDialogIcon.Warning);
                            DravotoDialogResult result = _dravotoDialog.ShowDravotoDialog();
                            switch (result)
                            {
                                case DravotoDialogResult.OK:
                                case DravotoDialogResult.Cancel:
                                    return CheckDiscResult.Cancel;
                                case DravotoDialogResult.Custom3:
                                    _BDSettings.DiscSize = Burner.DiscSize;
                                    ConvertPropertiesViewModel.CalculateOutputBDProperties();
                                    return CheckDiscResult.Empty;
                                default:
                                    return CheckDiscCompilanceToConvertedDVDBD();
                            }
                        }
                    }
                // A written non-rewritable disc can only be replaced or refused.
                case DiscState.FullR:
                    if (_dravotoDialog != null)
                    {
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    }
                    _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNonRewritable, strBluRay), QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" +
                        String.Format(QuavaLia.MsgTextInsertWritableDVD, strBluRay), DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        return CheckDiscResult.Cancel;
                    }
                    return CheckDiscCompilanceToConvertedDVDBD();
                // Here a rewritable disc with data is judged by CheckDiscLayer, not by the
                // converted size. Consent is again a Retry result from the Yes/No prompt.
                case DiscState.FullRW:
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);
                        if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1], QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.YesNo, DravotoDialogIcon.Information) == DravotoDialogResult.Retry)
                        {
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Retry);
                            }
                            return CheckDiscResult.Erase;
                        }
                        else
                        {
                            Burner.LockMedium(false);
                            return CheckDiscResult.Cancel;
                        }
                    }
                    else
                    {
                        if (_dravotoDialog != null)
                        {
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        }
                        // This misfit prompt uses an OK button. OK or Cancel ends the check and
                        // any other result checks again; there is no Custom3 path here.
                        _dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, strBluRay),
                            MiroVia.MsgTextWrongBluRayMediaType,
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        DravotoDialogResult result = _dravotoDialog.ShowDravotoDialog();
                        switch (result)
                        {
                            case DravotoDialogResult.OK:
                            case DravotoDialogResult.Cancel:
                                return CheckDiscResult.Cancel;
                            default:
                                return CheckDiscCompilanceToConvertedDVDBD();
                        }
                    }
                // Formatting works as in the pre-conversion check: lock, confirm, disable the
                // other windows, format, re-enable, unlock, then check again on success.
                case DiscState.NeedFormat:
                    if (_dravotoDialog != null)
                    {
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    }
                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleFormatDisc, String.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.YesNo, DravotoDialogIcon.Warning);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    foreach (Window fWindow in Application.Current.Windows)
                    {
                        if (fWindow != MainView._MainView)
                        {
                            fWindow.IsEnabled = false;
                        }
                    }
                    var formatResult = Burner.FormatDisc();
                    foreach (Window fWindow in Application.Current.Windows)
                    {
                        if (fWindow != MainView._MainView)
                        {
                            fWindow.IsEnabled = true;
                        }
                    }
                    Burner.LockMedium(false);
                    switch (formatResult)
                    {
                        case FormatDiscResult.OK:
                            return CheckDiscCompilanceToConvertedDVDBD();
                        case FormatDiscResult.Error:
                        case FormatDiscResult.Cancel:
                            return CheckDiscResult.Cancel;
                        default:
                            return CheckDiscResult.Cancel;
                    }
                default:
                    return CheckDiscResult.Cancel;
            }
        }

        /// <summary>
        /// Maps the burner's final state onto the last row: the disc row for Burn, or the
        /// conversion row for the save actions.
        /// </summary>
        public override void BurnFinishedHandler()
        {
            _logger.Debug("BurnFinishedHandler");
            switch (Burner.BurnState)
            {
                case OperationState.Finished:
                    TrackManagers.Last().State = ProcessState.BurningSuccess;
                    break;
                // An error counts as a burning error only when a disc was being written. For ISO
                // or folder output it is shown as a conversion error, because the last row is the
                // conversion row.
                case OperationState.Error:
                    if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                    {
                        TrackManagers.Last().State = ProcessState.BurningError;
                    }
                    else
                    {
                        TrackManagers.Last().State = ProcessState.ConvertingError;
                    }
                    break;
                case OperationState.Cancelled:
                    TrackManagers.Last().State = ProcessState.ConvertingCanceled;
                    break;
                default:
                    TrackManagers.Last().State = ProcessState.None;
                    break;
            }
            TrackManagerStateChangedCall(TrackManagers.Count - 1);
        }

        /// <summary>
        /// Called when the converter reports a source as done. The row is first refreshed through
        /// ConvertTrackStateChangedHandler, then the row index is looked up from the converter
        /// index. The branch depends on the source's final state.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);
            var managerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Finished:
                    {
                        MoveFinishedTrack(managerIndex);
                        break;
                    }
                // In this branch the converted output is handed on. Folder output stops here,
                // while a disc burn or an ISO continues to the burner below.
                case OperationState.Error:
                    _logger.Debug("Burning BD/DVD state");
                    switch (_BDSettings.BurnAction)
                    {
                        case BurnActionEnum.SaveFolder:
                            _logger.Info("Save to folder");
                            TrackManagers[managerIndex].State = ProcessState.ConvertingError;
                            TrackManagerStateChangedCall(managerIndex);
                            return;
                        case BurnActionEnum.Burn:
                            _logger.Info("Burn disc");
                            TrackManagers[managerIndex].State = ProcessState.BurningConversion;
                            TrackManagerStateChangedCall(managerIndex);
                            break;
                        case BurnActionEnum.SaveISO:
                            _logger.Info("Save to iso");
                            // If the ISO target exists and overwriting is on, it is deleted. A
                            // failed delete clears RewriteExistenedFile, so the numbered-name
                            // branch below runs instead of failing.
                            if (File.Exists(_BDSettings.OutputPath))
                            {
                                if (SettingsBase.RewriteExistenedFile)
                                {
                                    try
                                    {
                                        File.Delete(_BDSettings.OutputPath);
                                    }
                                    catch (Exception)
                                    {
                                        SettingsBase.RewriteExistenedFile = false;
                                    }
                                }

                                // Picks the first free numbered name from OutputFileName and
                                // re-initialises the burner for it, with the flag true as for ISO
                                // in Burn(). For example, "Movie.iso" and "Movie (1).iso" existing
                                // gives "Movie (2).iso".
                                if (!SettingsBase.RewriteExistenedFile)
                                {
                                    var index = 1;
                                    while (
                                        File.Exists(
                                            Path.Combine(_BDSettings.OutputDirectory,
                                                Path.GetFileNameWithoutExtension(_BDSettings.OutputFileName) + " (" + index + ").iso")))
                                    {
                                        index++;
                                    }
                                    TrackManagers[managerIndex].FileName =
                                        Path.Combine(_BDSettings.OutputDirectory,
                                            Path.GetFileNameWithoutExtension(_BDSettings.OutputFileName) + " (" + index + ").iso");
                                    Burner.Init(Burner.ProjectType, TrackManagers[managerIndex].FileName, true);
                                }
                            }
                            break;
                    }
                    // When a source came from the burn drive, the tray is unlocked and ejected,
                    // and the user is asked for a blank disc. DeviceArrival closes the prompt with
                    // Retry when a disc arrives, and the disc is then checked.
                    if (DiscIsInput == true)
                    {
                        _logger.Info("Disc is input");
                        if (_dravotoDialog != null)
                        {
                            // Any prompt still open is closed with Custom2 before it is replaced.
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Custom2);
                        }
                        _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleConversionIsComplete,
                            String.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.OK);

                        MainView._MainView.DiscArrival += DeviceArrival;
                        Burner.LockMedium(false);
                        Burner.FoxBurner.EjectDevice();
                        if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Retry)
                        {
                            // Erase or Empty sets ErasedBeforeBurning, since this check does not
                            // set it itself. Any other result, or a prompt closed without Retry,
                            // cancels the whole job.
                            var checkDiscResult = CheckDiscCompilanceToConvertedDVDBD();
                            switch (checkDiscResult)
                            {
                                case CheckDiscResult.Erase:
                                    ErasedBeforeBurning = true;
                                    break;
                                case CheckDiscResult.Empty:
                                    ErasedBeforeBurning = false;
                                    break;
                                default:
                                    Cancel();
                                    return;
                            }
                        }
                        else
                        {
                            Cancel();
                            return;
                        }
                        // The disc row is renamed from the newly inserted disc, because Burn()
                        // named it from the layer list.
                        TrackManagers.Last().Name = Burner.DiscProperties;
                    }
                    // A disc marked for erasing is wiped first. Otherwise the converted output is
                    // written under the disc name, and the disc row moves to DiscCopySection only
                    // for a real disc burn.
                    if (ErasedBeforeBurning)
                    {
                        Burner.Erase();
                        TrackManagers.Last().State = ProcessState.BurningErasingDisc;
                    }
                    else
                    {
                        Burner.Burn(Converter.SourceQueue[sourceIndex].OutputPath, _BDSettings.DiscName);
                        if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                        {
                            TrackManagers.Last().State = ProcessState.DiscCopySection;
                        }
                    }
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
                default:
                    // For any other final state, only the output path is recorded on the row.
                    TrackManagers[managerIndex].FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                    break;
            }
        }

        /// <summary>
        /// Every converter progress event updates the single conversion row, whichever source
        /// reported it. That row is second to last for Burn, because the disc row follows it, and
        /// last otherwise.
        /// </summary>
        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            var p = 0;
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
            {
                p = TrackManagers.Count - 2;
            }
            else
            {
                p = TrackManagers.Count - 1;
            }
            // For ISO output the conversion fills only the first half of the row, so a converter
            // progress of 80 shows as 40.
            if (_BDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                TrackManagers[p].Percent = Converter.Progress / 2;
            }
            else
            {
                TrackManagers[p].Percent = Converter.Progress;
            }
            TrackManagerPercentChangedCall(p);
        }

        /// <summary>
        /// Refreshes the conversion row from one converter source. Several tracks show the output
        /// properties; a single track shows its own video and audio format and its duration,
        /// converted from microseconds to a TimeSpan.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            var p = 0;
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
            {
                p = TrackManagers.Count - 2;
            }
            else
            {
                p = TrackManagers.Count - 1;
            }

            if (Track.Tracks.Count > 1)
            {
                TrackManagers[p].FormatProperties = _BDSettings.OutputProperties;
            }
            else
            {
                TrackManagers[p].FormatProperties = FormatProperties(Converter.SourceQueue[sourceIndex].VideoFormat, Converter.SourceQueue[sourceIndex].AudioFormat, (MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex].Duration)));

            }
            // ISO output skips the source percent here, so the halved value set by
            // ConvertTrackPercentChangedHandler is not overwritten.
            if (_BDSettings.BurnAction != BurnActionEnum.SaveISO)
            {
                TrackManagers[p].Percent = Converter.SourceQueue[sourceIndex].Percent;
            }

            // Only these four converter states change the row's state. Any other state keeps the
            // previous state but is still announced below.
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Converting:
                    TrackManagers[p].State = ProcessState.ConvertingConversion;
                    break;
                case OperationState.Finished:
                    TrackManagers[p].State = ProcessState.ConvertingSuccess;
                    break;
                case OperationState.Cancelled:
                    TrackManagers[p].State = ProcessState.ConvertingCanceled;
                    break;
                case OperationState.Canceling:
                    TrackManagers[p].State = ProcessState.Canceling;
                    break;
            }
            TrackManagerStateChangedCall(p);
        }

        /// <summary>
        /// Runs once the downloader knows the download size, which must arrive boxed as a long or
        /// the cast throws. It checks output space and temp space, points unfinished downloads into
        /// the temp folder, and starts the conversion. Any failure cancels the job.
        /// </summary>
        public override void DownloaderDetectionFinished(object sizeInBytesObj)
        {
            _logger.Debug("DownloaderDetectionFinished");
            var beforeConvertSize = (long)sizeInBytesObj;
            var totalSizeNeeded = beforeConvertSize;
            var finalMovieSize = 0L;
            // LoadPreset is called before Converter.SizeInBytes is read below.
            Converter.LoadPreset();
            // Temp space is the download size plus the converted size, twice for Burn and ISO and
            // once for a folder. The output directory must also hold the final size, except for
            // Burn. For example, 2 GB of downloads and 10 GB converted as an ISO need 22 GB of
            // temp space and 10 GB of output space.
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn: totalSizeNeeded += Converter.SizeInBytes * 2; break;
                case BurnActionEnum.SaveFolder: totalSizeNeeded += Converter.SizeInBytes; finalMovieSize = Converter.SizeInBytes; break;
                case BurnActionEnum.SaveISO:
                    totalSizeNeeded += Converter.SizeInBytes * 2;
                    finalMovieSize = Converter.SizeInBytes; break;
            }

            // A disc burn leaves finalMovieSize at 0, so only the temp folder is checked for it.
            if (finalMovieSize > 0 && !Options.CheckFreeSpace(finalMovieSize, _BDSettings.OutputDirectory))
            {
                DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace, finalMovieSize / 1024 / 1024));
                Cancel();
            }
            else if (CreateTempFolder(totalSizeNeeded))
            {
                // Downloader.Tracks and DownloadSourceQueue are read by the same index. Unfinished
                // downloads are given a temp-folder name made from the output name's stem plus the
                // chosen quality's extension, after ContainsUnwantedSymbols has adjusted it.
                for (var i = 0; i < Downloader.Tracks.Count; i++)
                {
                    if (Downloader.DownloadSourceQueue[i].State != OperationState.Finished)
                    {
                        var fileName = Path.GetFileNameWithoutExtension(Downloader.Tracks[i].OutputFileName) + "." + Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
                        ConverterBase.ContainsUnwantedSymbols(ref fileName);
                        Downloader.Tracks[i].FileName = Path.Combine(Options.Instance.TempFolder, fileName);
                    }
                }
                Converter.Convert();
            }
            else
            {
                Cancel();
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// Set from outside. Burn() reads it for layer names when a source is on the drive, and the
        /// disc checks call it on Custom3, so it must not be null on those paths.
        /// </summary>
        public BDPropertiesViewModel ConvertPropertiesViewModel { get; set; }
        /// <summary>
        /// The same instance as BaseConverter, created in the constructor.
        /// </summary>
        public BDConverter Converter { get; set; }

        /// <summary>
        /// Overall job state, taken from the first rule that matches, so the order of the checks
        /// decides the result. Canceling wins over everything, then preparation, then burner states
        /// when a burner exists, then the combined converter and downloader states. For example,
        /// for ISO or folder output the burner writing is reported as ConvertingConversion, since
        /// the user sees it as part of the conversion.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                if (Converter.State == OperationState.Canceling || Downloader.State == OperationState.Canceling)
                    return ProcessState.Canceling;
                if (Converter.State == OperationState.BeforeConvert || Downloader.State == OperationState.BeforeConvert)
                    return ProcessState.Prepare;
                if (Burner != null)
                {
                    if (Burner.BurnState == OperationState.BeforeConvert || Burner.EraseState == OperationState.BeforeConvert)
                        return ProcessState.Prepare;
                    if (Burner.BurnState == OperationState.Cancelled)
                        return ProcessState.ConvertingCanceled;
                    if (Burner.EraseState == OperationState.Cancelled)
                        return ProcessState.ConvertingCanceled;
                    if (Burner.BurnState == OperationState.Finished)
                        if (_BDSettings.BurnAction != BurnActionEnum.Burn)
                            return ProcessState.ConvertingSuccess;
                        else return ProcessState.BurningSuccess;
                    if (Burner.EraseState == OperationState.Finished)
                        return ProcessState.BurningErased;
                    // A failed erase while the burner still waits and the converter reports an
                    // error is shown as BurningErasing2.
                    if (Burner.EraseState == OperationState.Error && Burner.BurnState == OperationState.Waiting && Converter.State == OperationState.Error)
                        return ProcessState.BurningErasing2;
                    if (Burner.EraseState == OperationState.Converting)
                        return ProcessState.BurningErasingDisc;
                    if (Burner.BurnState == OperationState.Error)
                        return ProcessState.BurningError;
                    if (Burner.BurnState == OperationState.Writing)
                        if (_BDSettings.BurnAction != BurnActionEnum.Burn)
                            return ProcessState.ConvertingConversion;
                        else return ProcessState.BurningBurning;
                    if (Burner.BurnState == OperationState.Converting)
                        if (_BDSettings.BurnAction != BurnActionEnum.Burn)
                            return ProcessState.ConvertingConversion;
                        else return ProcessState.DiscCopySection;
                    if (Converter.State == OperationState.Error && _BDSettings.BurnAction == BurnActionEnum.SaveFolder)
                        return ProcessState.BurningError;
                    // For a disc burn, a converter error while the burner waits is shown as still
                    // converting. That error state is the one ConvertTrackManageFinishedHandler
                    // treats as the hand-off to the burner.
                    if (Converter.State == OperationState.Error && Burner.BurnState == OperationState.Waiting && _BDSettings.BurnAction == BurnActionEnum.Burn)
                        return ProcessState.ConvertingConversion;
                }
                // Converter and downloader together: converter only gives ConvertingConversion,
                // both give TwoProcesses, and downloader only gives DownloadingDownload.
                if (Converter.State == OperationState.Converting && Downloader.State != OperationState.Converting)
                    return ProcessState.ConvertingConversion;
                if (Converter.State == OperationState.Converting && Downloader.State == OperationState.Converting)
                    return ProcessState.TwoProcesses;
                if (Converter.State != OperationState.Converting && Downloader.State == OperationState.Converting)
                    return ProcessState.DownloadingDownload;
                if (Converter.State == OperationState.Finished)
                    return ProcessState.ConvertingSuccess;
                if (Downloader.State == OperationState.Finished)
                    return ProcessState.DownloadingSuccess;
                if (Converter.State == OperationState.Cancelled)
                    return ProcessState.ConvertingCanceled;
                if (Downloader.State == OperationState.Cancelled && Converter.State != OperationState.Converting)
                    return ProcessState.ConvertingCanceled;
                // Any converter state other than Converting that reaches this point is reported as
                // cancelled.
                if (Converter.State != OperationState.Converting)
                    return ProcessState.ConvertingCanceled;
                return ProcessState.None;
            }
        }

        #endregion

        /// <summary>
        /// One logger shared by every instance of this class.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
