/*
 * Runs a Blu-ray job: local tracks are converted by a BDConverter, URL tracks are downloaded
 * first, and the result is burned to a disc, written to an ISO file or saved to a folder through
 * Burner. Burn() resets state, builds the TrackManagers rows, chooses the Burner target and, when
 * burning, checks the disc in the drive before conversion starts. Converter events feed the row
 * handlers. When the converter reaches its Burning state, ConvertTrackManageFinishedHandler starts
 * the erase or burn step, and may first ask for a new disc if the source disc is in the writer.
 * The fields _dravotoDialog, DiscIsInput, ErasedBeforeBurning and BurnedDiscCount are shared
 * across these calls, and the State property merges converter, downloader and burner states into
 * one ProcessState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Features;
using Common.FormatProfiles;
using Common.Models;
using Common.Translation;
using Common.UserSettings;
using ConverterCommon;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using Dravoto;
using Common.Models.Abstract;
using Common.Models.Extensions;
using ConverterCommon.DataConverters;
using WelroTo;
using Dravoto.CustomControls;
using Dravoto.Themes;
using NLog;
using VideoConverter.Models.Converter;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.DravotoBurner;
using VideoConverter.Models.Tracks;
using VideoConverter.Views;

namespace VideoConverter.Models.Manager
{
    /// <summary>
    /// Blu-ray form of BurnManager. Rows in TrackManagers are the download rows first, then one row
    /// for the BD output linked to converter index 0, and for BurnActionEnum.Burn a last row for
    /// the drive; the handlers below depend on this order.
    /// </summary>
    public class BDBurnManager : BurnManager
    {
        private static readonly Logger _logger;
        /// <summary>
        /// Typed view of the shared _BDSettings field; the constructor stores a BDSettings there,
        /// so the cast matches what this class assigns.
        /// </summary>
        public BDSettings BDSettings { get { return (BDSettings)_BDSettings; } }

        static BDBurnManager()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Passes the settings, options, temp folder manager and downloader to the base class, then
        /// sets the shared fields here as well, builds the converter and subscribes its events
        /// before any job starts.
        /// </summary>
        public BDBurnManager(BDSettings bdSettings, IOptions options, ILicenseCheckers licenseCheckers, ITempFolderManager tempFolderManager,
            IBusinessFeature videoBrandingFeature, LogoJoiner logoJoiner, IEnvironmentProvider environmentProvider, Downloader downloader = null)
            : base(bdSettings, options, tempFolderManager, downloader)
        {
            _BDSettings = bdSettings;
            _options = options;
            _licenseCheckers = licenseCheckers;
            _tempFolderManager = tempFolderManager;

            // BaseConverter and Converter are set to the same BDConverter instance, so the base
            // class and this class drive one converter.
            BaseConverter = Converter = new BDConverter(_BDSettings, options, _licenseCheckers, _tempFolderManager, videoBrandingFeature, logoJoiner, environmentProvider);
            // The three subscriptions route converter progress into the row handlers below; each
            // handler maps the converter source index to a row.
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        /// <summary>
        /// Handler for MainView's DiscArrival event, which Burn and
        /// ConvertTrackManageFinishedHandler subscribe while a disc prompt may be open. The drive
        /// string is upper-cased and must start with the given letter, so "e:\" matches a letter
        /// "E". When a prompt is open, the disc is read again and the prompt closes with
        /// CustomDiscProperties, which the waiting code takes as a new disc to check. Any
        /// exception, for example a null CurrentDrive, is swallowed.
        /// </summary>
        public override void DeviceArrival(string letter)
        {
            try
            {
                if (_BDSettings.CurrentDrive.ToUpper().StartsWith(letter))
                {
                    if (_dravotoDialog != null)
                    {
                        Burner.CheckDiscProperties();
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.CustomDiscProperties);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Asks the temp folder manager for a folder of the given size; a null result counts as
        /// failure. The dialog reports the need in whole MiB through integer division:
        /// 5,000,000,000 bytes gives 5,000,000,000 / 1024 / 1024 = 4768.
        /// </summary>
        public override bool CreateTempFolder(long sizeInBytes)
        {
            if (_tempFolderManager.CreateTempFolder(sizeInBytes) == null)
            {
                DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder,
                    QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
                return false;
            }

            return true;
        }
        /// <summary>
        /// Starts one more copy of the last converted output. Empty burns straight away and Erase
        /// erases first; both re-initialize Burner on the current drive with its existing project
        /// type. Any other result returns false and changes nothing.
        /// </summary>
        public override bool BurnCopy(CheckDiscResult discRes)
        {
            switch (discRes)
            {
                case CheckDiscResult.Empty:
                    Burner.Init(Burner.ProjectType, _BDSettings.CurrentDrive);
                    Burner.Burn(Converter.SourceQueue.Last().OutputPath, _BDSettings.DiscName);

                    TrackManagers.Last().State = ProcessState.Burning;
                    // From the second copy on, the drive row is renamed with a copy number: with
                    // BurnedDiscCount 1 the label shows copy 2.
                    if (BurnedDiscCount > 0)
                    {
                        TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    }
                    // The drive row is the last row, so its index is Count - 1.
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;

                case CheckDiscResult.Erase:
                    Burner.Init(Burner.ProjectType, _BDSettings.CurrentDrive);
                    Burner.Erase();

                    TrackManagers.Last().State = ProcessState.Erasing;
                    if (BurnedDiscCount > 0)
                    {
                        TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    }
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sets up and starts a job. The order matters: counters and rows are reset, converter and
        /// downloader are initialized, download rows are added, Burner gets its target, the
        /// converter is prepared, free space is checked for ISO output, the BD row is added, the
        /// disc is checked when burning, the drive row is added, and downloads or conversion start.
        /// Every failure before the start disposes and returns false.
        /// </summary>
        public override bool Burn()
        {
            Init();
            DownloadedFileCount = 0;
            DownloadsCount = 0;
            FillOutputFileNames();

            // Per-job flags are cleared here; the disc check and later handlers set them again.
            BurnedDiscCount = 0;
            ErasedBeforeBurning = false;
            DiscIsInput = false;

            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();

            List<URLTrackBase> urlTracks;
            // URL tracks come back through the out list and go to the Downloader; their rows are
            // added first, ahead of the BD row.
            List<TrackManager> downloadTrackManagers = CreateDownloadTrackManagersList(out urlTracks);
            TrackManagers.AddRange(downloadTrackManagers);

            // Only tracks that are not URL tracks are given to the converter at this point.
            for (int i = 0; i < Track.Tracks.Count; i++)
                if (!(Track.Tracks[i] is URLTrackBase))
                    Converter.Tracks.Add(Track.Tracks[i]);

            bool fileOut = false;
            string filename = "";
            // The project type is fixed to BluRay here, whatever the action.
            BurnProjectType burnProjectType = BurnProjectType.BluRay;
            // Burner target: the drive for Burn, an output file for SaveISO, and an empty string
            // for SaveFolder.
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    filename = _BDSettings.CurrentDrive;
                    break;
                case BurnActionEnum.SaveISO:
                    fileOut = true;
                    filename = _BDSettings.OutputPath;
                    // When overwriting is off and the file exists, the first free numbered name is
                    // used: if "Movie.iso" and "Movie (1).iso" exist, the target becomes "Movie
                    // (2).iso". The name is built in OutputDirectory with ".iso", whatever the
                    // extension of OutputPath.
                    if (!SettingsBase.RewriteExistenedFile && File.Exists(_BDSettings.OutputPath))
                    {
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(_BDSettings.OutputPath);
                        int idInd = 1;
                        while (File.Exists(Path.Combine(_BDSettings.OutputDirectory, fileNameWithoutExtension + " (" + idInd + ").iso"))) idInd++;
                        filename = Path.Combine(_BDSettings.OutputDirectory, fileNameWithoutExtension + " (" + idInd + ").iso");
                    }
                    break;
                case BurnActionEnum.SaveFolder:
                    break;
            }

            // fileOut is true only for SaveISO, so only that case writes to a file path.
            Burner.Init(burnProjectType, filename, fileOut);

            // Preparing needs the track count; on failure nothing has started, so disposing is
            // enough.
            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                Dispose();
                return false;
            }

            if (_BDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                // check free space
                long size = Converter.SizeInBytes;
                // The needed size comes from Converter.SizeInBytes after preparation and is
                // checked against OutputDirectory; the message shows it in whole MiB.
                if (!_tempFolderManager.CheckFreeSpace(size, _BDSettings.OutputDirectory))
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" +
                        string.Format(QuavaLia.MsgTextRequiredFreeSpace, size / 1024 / 1024));
                    Dispose();
                    return false;
                }
            }

            TrackManager trackManager = new TrackManager();
            // A joined job with more than one track uses the join estimate for the duration; any
            // other job uses the estimator's total.
            if (JoinSettings.Join && Track.Tracks.Count > 1)
                trackManager.Duration = Estimator.JoinDuration;
            else
                trackManager.Duration = SizeEstimator.TotalDuration;
            trackManager.Name = _BDSettings.DiscName;
            // IndexInConverter 0 ties this row to converter source 0, which
            // TrackManagerIndexByIndexInConverter relies on later.
            trackManager.IndexInConverter = 0;
            TrackManagers.Add(trackManager);

            // DiscArrival is subscribed before the disc check so that inserting a disc while a
            // prompt is shown closes it through DeviceArrival; the Burn branch removes the handler
            // again once the check returns.
            MainView._MainView.DiscArrival += DeviceArrival;
            CheckDiscResult discRes = CheckDiscResult.Cancel;
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    discRes = CheckDiscCompilanceToConvertProperties();
                    MainView._MainView.DiscArrival -= DeviceArrival;
                    break;
                case BurnActionEnum.SaveFolder:
                    trackManager.FileName = _BDSettings.OutputPath;
                    // File outputs need no disc, so Empty lets the flow go on as if a blank disc
                    // were present.
                    discRes = CheckDiscResult.Empty;
                    break;
                case BurnActionEnum.SaveISO:
                    trackManager.FileName = _BDSettings.OutputPath;
                    discRes = CheckDiscResult.Empty;
                    break;
            }
            // Cancel from any disc prompt ends the job with no conversion started.
            if (discRes == CheckDiscResult.Cancel)
            {
                Dispose();
                return false;
            }

            trackManager.FormatProperties = (_BDSettings.OutputProperties);

            // For Burn a second row stands for the drive and becomes the last row; the percent and
            // state handlers then write to Count - 2, the BD row.
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
            {
                trackManager = new TrackManager();
                // With the source disc in the writer the target disc is not known yet, so the row
                // takes the chosen layer name; otherwise it shows the detected disc properties.
                if (DiscIsInput)
                {
                    trackManager.Name = ConvertPropertiesViewModel.DiscLayers[ConvertPropertiesViewModel.DiscLayerIndex];
                }
                else
                {
                    trackManager.Name = Burner.DiscProperties;
                }

                trackManager.FormatProperties = (_BDSettings.Drives[_BDSettings.DriveIndex]);

                // The -1 indices mean this row is not linked to the uploader, converter or
                // downloader queues.
                trackManager.IndexInUploader = -1;
                trackManager.IndexInConverter = -1;
                trackManager.IndexInDownloader = -1;

                TrackManagers.Add(trackManager);
            }

            // Download is called even when the list is empty.
            Downloader.Download(urlTracks);

            // With no URL tracks conversion starts at once here; with URL tracks it starts from
            // DownloaderDetectionFinished once the sizes are known.
            if (urlTracks.Count == 0)
            {
                TrackManagers[0].State = ProcessState.Converting;
                Converter.Convert();
            }

            RaiseConversionStartedEvent();
            return true;
        }

        /// <summary>
        /// Returns true when the disc layer can hold the chosen size. Equal sizes pass. Otherwise a
        /// double-layer disc in the drive passes for any setting, a standard disc gives false
        /// because the sizes differ, and any other disc size keeps the initial false. Example:
        /// setting DoubleLayer with a standard disc gives false; setting Standard with a
        /// double-layer disc gives true.
        /// </summary>
        public override bool CheckDiscLayer()
        {
            // true - OK, false - Error
            double totalSize = 0.0;

            bool res = false;

            if (_BDSettings.DiscSize == Burner.DiscSize)
            {
                res = true;
            }
            else
            {
                switch (Burner.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        if (_BDSettings.DiscSize == DiscSettings.DiscSizes.BDStandard)
                            res = true;
                        else
                            res = false;
                        break;

                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        res = true;
                        break;
                }
            }

            _logger.Debug("TotalSize = " + totalSize);
            return res;
        }

        /// <summary>
        /// Compares the converted size with the capacity of the detected disc; a size not listed
        /// here passes. Example: a standard disc passes only while Converter.SizeInBytes is at most
        /// StandardBDSize.
        /// </summary>
        public override bool CheckDiscSize()
        {
            // true - OK, false - Error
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
        /// Returns true when any source file lives on the writer drive. Only the first character of
        /// CurrentDrive is used, upper-cased, and each path is matched by prefix: with "e:\" and a
        /// video at "E:\Movies\a.mkv" the result is true. An empty CurrentDrive makes Substring
        /// throw.
        /// </summary>
        public override bool CheckIfDiscIsInput()
        {
            string driveLetter = _BDSettings.CurrentDrive.Substring(0, 1).ToUpper();
            _logger.Debug("drive letter: " + driveLetter);

            foreach (Track track in Track.Tracks)
            {
                // DVD titles are matched by their folder, video and audio tracks by file name, and
                // slideshows only by a non-blank audio file; other track types never match.
                if (track is DVDTitleTrack)
                {
                    if ((track as DVDTitleTrack).DVDFolder.ToUpper().StartsWith(driveLetter))
                        return true;
                }
                else if (track is VideoTrack)
                {
                    if ((track as VideoTrack).FileName.ToUpper().StartsWith(driveLetter))
                        return true;
                }
                else if (track is AudioTrack)
                {
                    if ((track as AudioTrack).FileName.ToUpper().StartsWith(driveLetter))
                        return true;
                }
                else if (track is SlideShowTrack)
                {
                    if (!string.IsNullOrWhiteSpace((track as SlideShowTrack).AudioFileName) && (track as SlideShowTrack).AudioFileName.ToUpper().StartsWith(driveLetter))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the disc before conversion and returns Empty to burn, Erase to erase first, or
        /// Cancel. Every retry calls this method again, so repeated prompts nest deeper on the
        /// stack. A dialog left open from an earlier step is closed before each new one is created,
        /// so only one prompt is tracked in _dravotoDialog.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            // A quality of CanNotWrite stops the job before the drive is touched.
            if (_BDSettings.DiscQuality == BDSettings.DiscQualities.CanNotWrite)
            {
                DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
                    QuavaLia.MsgTextBDTooLongMovie,
                    DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                return CheckDiscResult.Cancel;
            }

            DiscIsInput = CheckIfDiscIsInput();

            // When the source is on the writer drive, the medium is locked and the check is
            // deferred; the target disc is asked for after conversion in
            // ConvertTrackManageFinishedHandler.
            if (DiscIsInput)
            {
                Burner.LockMedium(true);
                return CheckDiscResult.Empty;
            }

            // Both flags are reset before the worker thread starts, because the code below reads
            // them to decide whether to show the waiting window.
            _tracksOpened = false;
            _analogWaitingOpened = false;

            Thread getDiscThread = new Thread(CheckDiscPropertiesInSeparateThread);
            // The worker gets the caller's UI culture so any text it builds uses the same
            // language.
            getDiscThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            getDiscThread.Start();

            // Polls _tracksOpened up to 7 times at 100 ms, so at most about 700 ms pass before the
            // waiting window is considered.
            for (int i = 0; (!_tracksOpened && i < 7); i++)
            {
                Thread.Sleep(100);
            }

            // The flag is read again while holding OpeningMutex; if it is still false a modal
            // waiting window is shown, otherwise the mutex is released at once.
            ProcessManagerBase.OpeningMutex.WaitOne();
            if (!_tracksOpened)
            {
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");
                _analogWaiting.InitializeStyle();

                _analogWaiting.Text = QuavaLia.DiscDetectingDots;
                _analogWaiting.ShowInTaskbar = false;
                _analogWaiting.CanCancel = false;
                _analogWaiting.AllowsShowAnimation = false;
                _analogWaiting.AllowsHideAnimation = false;
                _analogWaiting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The waiting window is owned by the active window, or by the main window when
                // none is active, so CenterOwner places it over the window in use.
                Window parentWindow = Application.Current.MainWindow;
                foreach (Window w in Application.Current.Windows)
                    if (w.IsActive)
                    {
                        parentWindow = w;
                        break;
                    }
                _analogWaiting.Owner = parentWindow;

                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += ProcessManagerBase.AnalogWaitingClosing;

                _analogWaitingOpened = true;
                _analogWaiting.ShowDialog();
            }
            else
            {
                ProcessManagerBase.OpeningMutex.ReleaseMutex();
            }
            // Join waits for the worker so the Burner disc type and state read below are current.
            getDiscThread.Join();

            ErasedBeforeBurning = false;
            // No drive or no media: the user is prompted, and any result but Cancel runs the whole
            // check again. A disc arrival closes the prompt with CustomDiscProperties through
            // DeviceArrival, which also leads to a retry.
            if (Burner.CurrentDiscType == DiscType.NoDrive || Burner.CurrentDiscState == DiscState.NoMedia)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleDriveIsEmpty,
                                                     string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"),
                                                     DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                return CheckDiscCompilanceToConvertProperties();
            }

            // A disc that is not Blu-ray is handled the same way: prompt, then retry unless
            // cancelled.
            if (Burner.CurrentDiscType != DiscType.BluRay)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNotDVD, "BD-R/RE"),
                                                     string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"),
                                                     DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                return CheckDiscCompilanceToConvertProperties();
            }

            switch (Burner.CurrentDiscState)
            {
                // A blank disc whose layer fits: the settings take the detected size, formats are
                // updated, the medium is locked and Empty is returned.
                case DiscState.Empty:
                    if (CheckDiscLayer())
                    {
                        _BDSettings.DiscSize = Burner.DiscSize;
                        _BDSettings.UpdateDiscFormats();
                        Burner.LockMedium(true);
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult((DravotoDialogResult.CustomDiscProperties));
                        return CheckDiscResult.Empty;
                    }

                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, "Blu-ray"),
                                                            MiroVia.MsgTextWrongBluRayMediaType,
                                                            DravotoDialogButton.YesNoCancel, DravotoDialogIcon.Warning);
                    // Yes takes the detected disc size and recalculates the output properties, No
                    // and Cancel stop, and any other result such as a disc arrival runs the check
                    // again.
                    switch (_dravotoDialog.ShowDravotoDialog())
                    {
                        case DravotoDialogResult.Cancel:
                        case DravotoDialogResult.No:
                            return CheckDiscResult.Cancel;

                        case DravotoDialogResult.Yes:
                            _BDSettings.DiscSize = Burner.DiscSize;
                            ConvertPropertiesViewModel.CalculateOutputBDProperties();
                            return CheckDiscResult.Empty;

                        default:
                            return CheckDiscCompilanceToConvertProperties();
                    }
                    break;

                // A full write-once disc cannot be used; any result but Cancel retries with
                // whatever disc is then in the drive.
                case DiscState.FullR:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNonRewritable, "Blu-ray"),
                                                            QuavaLia.MsgTextDiscIsNotEmptyNotRewritable +
                                                            "\n" + string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"),
                                                            DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                    if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                    {
                        return CheckDiscCompilanceToConvertProperties();
                    }

                    return CheckDiscResult.Cancel;

                // A full rewritable disc whose layer fits is locked and the user is asked to erase
                // it; Erase returns Erase with ErasedBeforeBurning set, anything else unlocks and
                // cancels.
                case DiscState.FullRW:
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);

                        // This prompt is owned by the last entry in Application.Current.Windows.
                        if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1],
                                QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase,
                                DravotoDialogButton.EraseNo, DravotoDialogIcon.EraseDisc) == DravotoDialogResult.Erase)
                        {
                            _BDSettings.DiscSize = Burner.DiscSize;
                            _BDSettings.UpdateDiscFormats();

                            if (_dravotoDialog != null)
                                _dravotoDialog.SetDialogResult((DravotoDialogResult.CustomDiscProperties));

                            ErasedBeforeBurning = true;
                            return CheckDiscResult.Erase;
                        }

                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    else
                    {
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, "Blu-ray"),
                                                                MiroVia.MsgTextWrongBluRayMediaType,
                                                                DravotoDialogButton.YesNoCancel, DravotoDialogIcon.Warning);
                        switch (_dravotoDialog.ShowDravotoDialog())
                        {
                            case DravotoDialogResult.Cancel:
                            case DravotoDialogResult.No:
                                return CheckDiscResult.Cancel;

                            // Yes on a layer mismatch takes the disc size, recalculates the output
                            // properties and still erases first, since the disc is full.
                            case DravotoDialogResult.Yes:
                                _BDSettings.DiscSize = Burner.DiscSize;
                                ConvertPropertiesViewModel.CalculateOutputBDProperties();

                                ErasedBeforeBurning = true;
                                return CheckDiscResult.Erase;

                            default:
                                return CheckDiscCompilanceToConvertProperties();
                        }
                    }

                    break;

                // A disc that needs formatting is locked and the user must confirm; Cancel unlocks
                // and stops.
                case DiscState.NeedFormat:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);

                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog((QuavaLia.MsgTitleFormatDisc),
                                               string.Format(QuavaLia.MsgTextFormatDisc,
                                                             QuavaLia.OK),
                                               DravotoDialogButton.OKCancel, DravotoDialogIcon.Warning);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }

                    // Every window except the main view is disabled while FormatDisc runs and
                    // enabled again afterwards.
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window != MainView._MainView)
                        {
                            window.IsEnabled = false;
                        }
                    }

                    FormatDiscResult formatResult = Burner.FormatDisc();

                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window != MainView._MainView)
                        {
                            window.IsEnabled = true;
                        }
                    }

                    Burner.LockMedium(false);

                    // After a successful format the disc state has changed, so the whole check
                    // runs again; Cancel, Error and any other result stop.
                    switch (formatResult)
                    {
                        case FormatDiscResult.OK:
                            return CheckDiscCompilanceToConvertProperties();

                        case FormatDiscResult.Cancel:
                        case FormatDiscResult.Error:
                            return CheckDiscResult.Cancel;

                        default:
                            return CheckDiscResult.Cancel;
                    }

                    break;

                default:
                    return CheckDiscResult.Cancel;
            }
        }

        /// <summary>
        /// Checks the disc inserted after conversion, when the source disc was in the writer. It
        /// follows the same steps as CheckDiscCompilanceToConvertProperties, except that a blank
        /// disc is judged by the real converted size through CheckDiscSize, settings formats are
        /// not updated, and ErasedBeforeBurning is left for the caller to set from the returned
        /// value.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            string discTypeName = "Blu-ray";
            string discTypeNameTranslated = "BD-R/RE";
            // The quality check repeats here, with a dialog that has no owner window given.
            if (_BDSettings.DiscQuality == BDSettings.DiscQualities.CanNotWrite)
            {
                DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie,
                    QuavaLia.MsgTextBDTooLongMovie,
                    DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                return CheckDiscResult.Cancel;
            }

            _tracksOpened = false;
            _analogWaitingOpened = false;

            Thread getDiscThread = new Thread(CheckDiscPropertiesInSeparateThread);
            getDiscThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            getDiscThread.Start();

            for (int i = 0; (!_tracksOpened && i < 7); i++)
            {
                Thread.Sleep(100);
            }

            ProcessManagerBase.OpeningMutex.WaitOne();
            if (!_tracksOpened)
            {
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");
                _analogWaiting.InitializeStyle();

                _analogWaiting.Text = QuavaLia.DiscDetectingDots;
                _analogWaiting.ShowInTaskbar = false;
                _analogWaiting.CanCancel = false;
                _analogWaiting.AllowsShowAnimation = false;
                _analogWaiting.AllowsHideAnimation = false;
                _analogWaiting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                Window parentWindow = Application.Current.MainWindow;
                foreach (Window w in Application.Current.Windows)
                    if (w.IsActive)
                    {
                        parentWindow = w;
                        break;
                    }
                _analogWaiting.Owner = parentWindow;

                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += ProcessManagerBase.AnalogWaitingClosing;

                _analogWaitingOpened = true;
                _analogWaiting.ShowDialog();
            }
            else
            {
                ProcessManagerBase.OpeningMutex.ReleaseMutex();
            }
            getDiscThread.Join();

            ErasedBeforeBurning = false;
            if (Burner.CurrentDiscType == DiscType.NoDrive || Burner.CurrentDiscState == DiscState.NoMedia)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleDriveIsEmpty,
                                                     string.Format(QuavaLia.MsgTextInsertWritableDVD, discTypeName),
                                                     DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                {
                    return CheckDiscCompilanceToConvertedDVDBD();
                }

                return CheckDiscResult.Cancel;
            }

            if (Burner.CurrentDiscType != DiscType.BluRay)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNotDVD, discTypeNameTranslated),
                                                     string.Format(QuavaLia.MsgTextInsertWritableDVD, discTypeName),
                                                     DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                {
                    return CheckDiscCompilanceToConvertedDVDBD();
                }

                return CheckDiscResult.Cancel;
            }

            switch (Burner.CurrentDiscState)
            {
                case DiscState.Empty:
                    // The converted size is known at this point, so capacity is checked instead of
                    // the layer setting.
                    if (CheckDiscSize())
                    {
                        Burner.LockMedium(true);
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult((DravotoDialogResult.CustomDiscProperties));
                        return CheckDiscResult.Empty;
                    }

                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discTypeName),
                                                            MiroVia.MsgTextWrongBluRayMediaType,
                                                            DravotoDialogButton.YesNoCancel, DravotoDialogIcon.Warning);
                    switch (_dravotoDialog.ShowDravotoDialog())
                    {
                        case DravotoDialogResult.Cancel:
                        case DravotoDialogResult.No:
                            return CheckDiscResult.Cancel;

                        // Yes takes the detected disc size and recalculates the output properties,
                        // yet returns Empty.
                        case DravotoDialogResult.Yes:
                            _BDSettings.DiscSize = Burner.DiscSize;
                            ConvertPropertiesViewModel.CalculateOutputBDProperties();
                            return CheckDiscResult.Empty;

                        default:
                            return CheckDiscCompilanceToConvertedDVDBD();
                    }
                    break;

                case DiscState.FullR:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNonRewritable, discTypeName),
                                                            QuavaLia.MsgTextDiscIsNotEmptyNotRewritable +
                                                            "\n" + string.Format(QuavaLia.MsgTextInsertWritableDVD, discTypeName),
                                                            DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                    if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                    {
                        return CheckDiscCompilanceToConvertedDVDBD();
                    }

                    return CheckDiscResult.Cancel;

                case DiscState.FullRW:
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);

                        if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1],
                                QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase,
                                DravotoDialogButton.EraseNo, DravotoDialogIcon.EraseDisc) == DravotoDialogResult.Erase)
                        {
                            // Erase is returned without setting ErasedBeforeBurning;
                            // ConvertTrackManageFinishedHandler sets it from this result.
                            if (_dravotoDialog != null)
                                _dravotoDialog.SetDialogResult((DravotoDialogResult.CustomDiscProperties));

                            return CheckDiscResult.Erase;
                        }

                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    else
                    {
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        // On a layer mismatch only an OK button is offered, so any result except
                        // Cancel or No checks the disc again.
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discTypeName),
                                    MiroVia.MsgTextWrongBluRayMediaType,
                                    DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        DravotoDialogResult wrongMediaResult = _dravotoDialog.ShowDravotoDialog();
                        if (wrongMediaResult == DravotoDialogResult.Cancel || wrongMediaResult == DravotoDialogResult.No)
                        {
                            return CheckDiscResult.Cancel;
                        }

                        return CheckDiscCompilanceToConvertedDVDBD();
                    }

                    break;

                // The format path matches the pre-conversion check: confirm, disable other
                // windows, format, enable them, unlock, and retry only on OK.
                case DiscState.NeedFormat:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);

                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog((QuavaLia.MsgTitleFormatDisc),
                                               string.Format(QuavaLia.MsgTextFormatDisc,
                                                             QuavaLia.OK),
                                               DravotoDialogButton.OKCancel, DravotoDialogIcon.Warning);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);

                        return CheckDiscResult.Cancel;
                    }

                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window != MainView._MainView)
                        {
                            window.IsEnabled = false;
                        }
                    }

                    FormatDiscResult formatResult = Burner.FormatDisc();

                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window != MainView._MainView)
                        {
                            window.IsEnabled = true;
                        }
                    }

                    Burner.LockMedium(false);

                    switch (formatResult)
                    {
                        case FormatDiscResult.OK:
                            return CheckDiscCompilanceToConvertedDVDBD();

                        case FormatDiscResult.Cancel:
                        case FormatDiscResult.Error:
                            return CheckDiscResult.Cancel;

                        default:
                            return CheckDiscResult.Cancel;
                    }

                    break;

                default:
                    return CheckDiscResult.Cancel;
            }
        }

        /// <summary>
        /// Maps the burner's final state to the last row: a finished burn is Burned, a running one
        /// is SavingFile for a disc and Saving for file outputs, a cancelled one is Cancelled, and
        /// anything else is Undefined.
        /// </summary>
        public override void BurnFinishedHandler()
        {
            _logger.Debug("BurnFinishedHandler");
            switch (Burner.BurnState)
            {
                case OperationState.Finished:
                    TrackManagers.Last().State = ProcessState.Burned;
                    break;

                case OperationState.Burning:
                    TrackManagers.Last().State = _BDSettings.BurnAction == BurnActionEnum.Burn ?
                        ProcessState.SavingFile : ProcessState.Saving;
                    break;

                case OperationState.Canceled:
                    TrackManagers.Last().State = ProcessState.Cancelled;
                    break;

                default:
                    TrackManagers.Last().State = ProcessState.Undefined;
                    break;
            }
            TrackManagerStateChangedCall(TrackManagers.Count - 1);
        }

        /// <summary>
        /// Runs when the converter finishes a source. The row is first refreshed through the state
        /// handler, then found from the converter index. Finished moves the row, Burning starts the
        /// output step, and any other state records the output path on the row.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);
            // look, when burn bd the last output state is BD-disc!!!
            int trackIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            OperationState state = Converter.SourceQueue[sourceIndex].State;
            switch (state)
            {
                case OperationState.Finished:
                    MoveFinishedTrack(trackIndex);
                    break;

                case OperationState.Burning:
                    _logger.Debug("Burning BD/DVD state");

                    switch (_BDSettings.BurnAction)
                    {
                        // Saving to a folder ends here: the row shows Saving and no erase or burn
                        // step follows.
                        case BurnActionEnum.SaveFolder:
                            _logger.Info("Save to folder");
                            TrackManagers[trackIndex].State = ProcessState.Saving;
                            TrackManagerStateChangedCall(trackIndex);
                            return;

                        case BurnActionEnum.Burn:
                            _logger.Info("Burn disc");
                            TrackManagers[trackIndex].State = ProcessState.OperationWaiting;
                            TrackManagerStateChangedCall(trackIndex);
                            break;

                        // For ISO output an existing file is deleted when overwriting is allowed.
                        // If deletion throws, the shared overwrite setting is turned off, so a
                        // numbered name is used instead and Burner is re-initialized with it, as
                        // in Burn: "Movie.iso" existing gives "Movie (1).iso".
                        case BurnActionEnum.SaveISO:
                            _logger.Info("Save to iso");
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
                                if (!SettingsBase.RewriteExistenedFile)
                                {
                                    int idInd = 1;
                                    while (File.Exists(Path.Combine(_BDSettings.OutputDirectory, Path.GetFileNameWithoutExtension(_BDSettings.OutputFileName) + " (" + idInd + ").iso"))) idInd++;
                                    TrackManagers[trackIndex].FileName = Path.Combine(_BDSettings.OutputDirectory, Path.GetFileNameWithoutExtension(_BDSettings.OutputFileName) + " (" + idInd + ").iso");
                                    Burner.Init(Burner.ProjectType, TrackManagers[trackIndex].FileName, true);
                                }
                            }
                            break;
                    }

                    // The drive still holds the source disc. It is unlocked and ejected, and the
                    // user is asked for a writable Blu-ray. Only a CustomDiscProperties result goes on to the
                    // disc check; any other result cancels the whole job.
                    if (DiscIsInput)
                    {
                        _logger.Info("Disc is input");
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                        _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleConversionIsComplete,
                                                             string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"),
                                                             DravotoDialogButton.OK, true);
                        // DiscArrival is subscribed before the eject so that inserting the new
                        // disc closes this prompt through DeviceArrival with CustomDiscProperties.
                        MainView._MainView.DiscArrival += DeviceArrival;
                        Burner.LockMedium(false);

                        Burner.FoxBurner.EjectDevice();

                        if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.CustomDiscProperties)
                        {
                            // Empty means burn directly and Erase means erase first; any other
                            // result cancels the job.
                            switch (CheckDiscCompilanceToConvertedDVDBD())
                            {
                                case CheckDiscResult.Empty:
                                    ErasedBeforeBurning = false;
                                    break;
                                case CheckDiscResult.Erase:
                                    ErasedBeforeBurning = true;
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

                        // The drive row is renamed after the newly inserted disc.
                        TrackManagers.Last().Name = Burner.DiscProperties;
                    }

                    // When erasing is needed only the erase starts here. Otherwise the converted
                    // output is burned, and the drive row shows Burning only for the disc action.
                    if (ErasedBeforeBurning)
                    {
                        Burner.Erase();
                        TrackManagers.Last().State = ProcessState.Erasing;
                    }
                    else
                    {
                        Burner.Burn(Converter.SourceQueue[sourceIndex].OutputPath, _BDSettings.DiscName);
                        if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                            TrackManagers.Last().State = ProcessState.Burning;
                    }

                    // The state change of the last row is reported whichever branch ran.
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;

                default:
                    TrackManagers[trackIndex].FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                    break;
            }
        }

        /// <summary>
        /// Progress goes to the BD row: Count - 2 when burning, because the drive row is last, and
        /// Count - 1 otherwise. For ISO output progress is halved, so converter progress 80 shows
        /// as 40.
        /// </summary>
        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            int lastIndex;
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                lastIndex = TrackManagers.Count - 2;
            else
                lastIndex = TrackManagers.Count - 1;

            if (_BDSettings.BurnAction == BurnActionEnum.SaveISO)
                TrackManagers[lastIndex].Percent = Converter.Progress / 2;
            else
                TrackManagers[lastIndex].Percent = Converter.Progress;

            TrackManagerPercentChangedCall(lastIndex);
        }

        /// <summary>
        /// Updates the BD row, chosen as in the percent handler. Several tracks use the settings'
        /// output properties; a single track gets properties built from its source's video and
        /// audio formats and its duration, converted from microseconds to a TimeSpan.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            int lastIndex;
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                lastIndex = TrackManagers.Count - 2;
            else
                lastIndex = TrackManagers.Count - 1;

            if (Track.Tracks.Count > 1)
                TrackManagers[lastIndex].FormatProperties = (_BDSettings.OutputProperties);
            else
                TrackManagers[lastIndex].FormatProperties = (FormatProperties(Converter.SourceQueue[sourceIndex].VideoFormat,
                    Converter.SourceQueue[sourceIndex].AudioFormat,
                    MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex].Duration)));

            // For ISO output the percent is left to the percent handler, so the halved value is
            // not overwritten.
            if (_BDSettings.BurnAction != BurnActionEnum.SaveISO)
                TrackManagers[lastIndex].Percent = Converter.SourceQueue[sourceIndex].Percent;

            // Only Converting, Finished, Canceled and Error change the row state; other states
            // keep it, but the change is still reported.
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Converting:
                    TrackManagers[lastIndex].State = ProcessState.Converting;
                    break;

                case OperationState.Finished:
                    TrackManagers[lastIndex].State = ProcessState.Saved;
                    break;

                case OperationState.Canceled:
                    TrackManagers[lastIndex].State = ProcessState.Cancelled;
                    break;

                case OperationState.Error:
                    TrackManagers[lastIndex].State = ProcessState.Error;
                    break;
            }
            TrackManagerStateChangedCall(lastIndex);
        }

        /// <summary>
        /// Runs once download sizes are known; the argument must be a boxed long, or the unboxing
        /// cast throws. The preset is loaded first so SizeInBytes is current.
        /// </summary>
        public override void DownloaderDetectionFinished(object sizeInBytesObj)
        {
            _logger.Debug("DownloaderDetectionFinished");
            long downLoadedFilesSize = (long)sizeInBytesObj;
            long realSize = 0;
            Converter.LoadPreset();
            // Temp space covers downloads plus twice the output for Burn and ISO, and once for a
            // folder. The output directory is checked only for folder and ISO output. Example: 1
            // GB of downloads and a 20 GB ISO need 41 GB of temp space and 20 GB in
            // OutputDirectory.
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    downLoadedFilesSize += Converter.SizeInBytes * 2;
                    break;
                case BurnActionEnum.SaveFolder:
                    downLoadedFilesSize += Converter.SizeInBytes;
                    realSize = Converter.SizeInBytes;
                    break;
                case BurnActionEnum.SaveISO:
                    downLoadedFilesSize += Converter.SizeInBytes * 2;
                    realSize = Converter.SizeInBytes;
                    break;
            }
            if (realSize > 0 && !_tempFolderManager.CheckFreeSpace(realSize, _BDSettings.OutputDirectory))
            {
                DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" +
                    string.Format(QuavaLia.MsgTextRequiredFreeSpace, realSize / 1024 / 1024));
                Cancel();
                return;
            }
            // A failed temp folder already shows a dialog in CreateTempFolder, so this method only
            // cancels.
            if (CreateTempFolder(downLoadedFilesSize))
            {
                for (int i = 0; i < Downloader.Tracks.Count; i++)
                {
                    // Finished downloads keep their names; unfinished ones are named from the
                    // track's output name with the quality's extension, cleaned of unwanted
                    // symbols, inside the temp folder.
                    if (Downloader.DownloadSourceQueue[i].State != OperationState.Finished)
                    {
                        string filename = Path.GetFileNameWithoutExtension(((Track)Downloader.Tracks[i]).OutputFileName) +
                                          "." + Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
                        ConverterBase.ContainsUnwantedSymbols(ref filename);
                        Downloader.Tracks[i].FileName = Path.Combine(_options.TempFolder, filename);
                    }
                }

                // start to convert
                Converter.Convert();
            }
            else
            {
                Cancel();
            }
        }

        /// <summary>
        /// Merges converter, downloader and burner states, and the first matching rule wins. Errors
        /// come first, then Slow, then burner states, then converter and downloader pairs. For
        /// example, both converter and downloader in Converting gives Merging.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                if (Converter.State == OperationState.Error || Downloader.State == OperationState.Error)
                {
                    return ProcessState.Error;
                }
                if (Converter.State == OperationState.Slow || Downloader.State == OperationState.Slow)
                {
                    return ProcessState.Slow;
                }
                // check burning and erasing
                if (Burner != null)
                {
                    if (Burner.BurnState == OperationState.Slow || Burner.EraseState == OperationState.Slow)
                    {
                        return ProcessState.Slow;
                    }
                    if (Burner.BurnState == OperationState.Canceled)
                    {
                        return ProcessState.Cancelled;
                    }
                    if (Burner.EraseState == OperationState.Canceled)
                    {
                        return ProcessState.Cancelled;
                    }
                    if (Burner.BurnState == OperationState.Finished)
                    {
                        // A finished burn is Saved for file outputs and Burned for a disc.
                        return _BDSettings.BurnAction != BurnActionEnum.Burn ? ProcessState.Saved : ProcessState.Burned;
                    }
                    if (Burner.EraseState == OperationState.Finished)
                    {
                        return ProcessState.Erased;
                    }
                    // The erase is running while the burn waits and the converter is in its
                    // Burning state, so the job is waiting on the erase.
                    if (Burner.EraseState == OperationState.Burning && Burner.BurnState == OperationState.Waiting &&
                        Converter.State == OperationState.Burning)
                    {
                        return ProcessState.EraseWaiting;
                    }
                    if (Burner.EraseState == OperationState.Converting)
                    {
                        return ProcessState.Erasing;
                    }
                    if (Burner.BurnState == OperationState.Burning)
                    {
                        return ProcessState.SavingFile;
                    }
                    // For file outputs the burner's Verifying and Converting states are shown as
                    // Converting; for a disc they are Verifying and Burning.
                    if (Burner.BurnState == OperationState.Verifying)
                    {
                        return _BDSettings.BurnAction != BurnActionEnum.Burn ? ProcessState.Converting : ProcessState.Verifying;
                    }
                    if (Burner.BurnState == OperationState.Converting)
                    {
                        return _BDSettings.BurnAction != BurnActionEnum.Burn ? ProcessState.Converting : ProcessState.Burning;
                    }
                    if (Converter.State == OperationState.Burning && _BDSettings.BurnAction == BurnActionEnum.SaveFolder)
                    {
                        return ProcessState.SavingFile;
                    }
                    // While burning a disc, a converter in Burning with the burner still Waiting
                    // is reported as Converting.
                    if (Converter.State == OperationState.Burning && Burner.BurnState == OperationState.Waiting &&
                        _BDSettings.BurnAction == BurnActionEnum.Burn)
                    {
                        return ProcessState.Converting;
                    }
                }
                if (Converter.State == OperationState.Converting && Downloader.State != OperationState.Converting)
                {
                    return ProcessState.Converting;
                }
                if (Converter.State == OperationState.Converting && Downloader.State == OperationState.Converting)
                {
                    return ProcessState.Merging;
                }
                if (Converter.State != OperationState.Converting && Downloader.State == OperationState.Converting)
                {
                    return ProcessState.Downloading;
                }
                if (Converter.State == OperationState.Finished)
                {
                    return ProcessState.Saved;
                }
                if (Downloader.State == OperationState.Finished)
                {
                    return ProcessState.SavedToTemp;
                }
                if (Converter.State == OperationState.Canceled)
                {
                    return ProcessState.Cancelled;
                }
                if (Downloader.State == OperationState.Canceled && Converter.State != OperationState.Converting)
                {
                    return ProcessState.Cancelled;
                }
                if (Converter.State != OperationState.Converting)
                {
                    return ProcessState.Cancelled;
                }

                return ProcessState.Undefined;
            }
        }

        /// <summary>
        /// Computes the base video and audio formats, then passes them to CorrectVideoBitrate with
        /// the duration, estimator, CUDA option and the Blu-ray maximum video bitrate as the cap.
        /// </summary>
        public override void FormatProperties(QualityInfo qInfo, Common.Presets.Preset preset, TimeSpan duration,
            out FormatCodecVideo formatVideo, out FormatCodecAudio formatAudio)
        {
            base.FormatProperties(qInfo, preset, duration, out formatVideo, out formatAudio);
            OutputPropertiesCalcBase.CorrectVideoBitrate(preset, formatVideo, formatAudio, duration, Estimator, _options.UseCUDA, BDSettings.MaxVideoBitrate);
        }
    }
}
