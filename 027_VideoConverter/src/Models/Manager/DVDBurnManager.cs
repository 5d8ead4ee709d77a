/*
 * Runs a DVD job from source tracks to a burned disc, a VIDEO_TS folder or an ISO file. Burn()
 * resets state, sends URL tracks to the downloader and the rest to a DVDConverter, sets up Burner,
 * checks the disc or free space, and builds the rows in TrackManagers: download rows, one disc
 * row, and a drive row when burning. Converter events come back through the handlers, which update
 * row states and percents and, once conversion finishes, start the save, erase or burn step. Disc
 * checks read disc properties on a worker thread, then loop through retry dialogs that
 * DeviceArrival can answer when a disc is inserted.
 */
using Common;
using Common.DravotoDialogs;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.Tools.Mediator;
using Dravoto.CustomControls;
using Dravoto.Themes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using static VideoConverter.Models.DravotoBurner;
using VideoConverter.Views;

namespace VideoConverter.Models.Manager
{
    public partial class DVDBurnManager : BurnManager
    {
        /// <summary>
        /// Shared by all instances; the disc checks and the handlers write their Debug and Info
        /// entries here.
        /// </summary>
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the settings object the constructor received, so callers see the disc size and
        /// formats that the disc checks write back into it.
        /// </summary>
        public DVDSettings DVDSettings { get { return _DVDSettings; } }

        /// <summary>
        /// Builds a DVDConverter from the same settings, options and temp folder manager that the
        /// base class gets, and stores the extra services. downloader may be null and is passed to
        /// the base class as it is.
        /// </summary>
        public DVDBurnManager(DVDSettings dvdSettings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager, LogoJoiner logoJoiner, WatermarkService watermarkService, Common.Tools.IEnvironmentProvider environmentProvider, Common.ApplicationSettings applicationSettings, Downloader downloader = null)
            : base(dvdSettings, options, tempFolderManager, downloader)
        {
            // Kept in fields because the disc checks and handlers read them long after
            // construction, and the disc check changes _DVDSettings for the inserted disc.
            _DVDSettings = dvdSettings;
            _options = options;
            _tempFolderManager = tempFolderManager;
            _environmentProvider = environmentProvider;
            _applicationSettings = applicationSettings;
            // The single DVDConverter is stored as both BaseConverter and Converter, so base-class
            // code and the handlers here act on the same instance.
            BaseConverter = Converter = new DVDConverter(_DVDSettings, options, needToAddBranding, _tempFolderManager, logoJoiner, watermarkService, _environmentProvider, applicationSettings);
            // These subscriptions are how conversion progress reaches the rows in TrackManagers.
            // Without them the rows would keep their first state, and the burn step in
            // ConvertTrackManageFinishedHandler would not start.
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        /// <summary>
        /// Called with the letter of a drive that has just received media. It acts only when the
        /// arrival is on the target drive and a disc dialog is pending: it refreshes the disc
        /// properties and answers the dialog with OK, so the waiting ShowDravotoDialog call returns
        /// and the caller checks the disc again or, in AskForWritableDisc, goes on.
        /// </summary>
        public override void DeviceArrival(string letter)
        {
            try
            {
                // letter is compared as given against the upper-cased drive path: CurrentDrive e:\
                // and letter E match, but a lower-case letter would not.
                if (_DVDSettings.CurrentDrive.ToUpper().StartsWith(letter) && _dravotoDialog != null)
                {
                    Burner.CheckDiscProperties();
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed property read during a device
                // notification goes no further.
                _logger.ErrorException("DeviceArrival error", e);
            }
        }

        /// <summary>
        /// Asks the temp folder manager for a folder of sizeInBytes and rejects any candidate path
        /// that DVDConverter.ContainsBadCharacters flags. A null result means no folder was made:
        /// the user is shown the required space and false is returned, after which
        /// DownloaderDetectionFinished cancels the job.
        /// </summary>
        public override bool CreateTempFolder(long sizeInBytes)
        {
            string temp = _tempFolderManager.CreateTempFolder(sizeInBytes, false, path => DVDConverter.ContainsBadCharacters(path));
            if (temp != null)
                return true;
            // Integer division gives whole megabytes: 4,831,838,208 bytes shows as 4608.
            ShowOverMainView(QuavaLia.MsgTitleFailedToCreateTempFolder, QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
            return false;
        }

        /// <summary>
        /// Starts another copy of the already converted disc after a disc check. Empty burns the
        /// last converter output under DiscName, and Erase erases the disc first. Any other result,
        /// such as Cancel, does nothing and returns false. Each time, Burner is set up again for
        /// the current drive and the last row in TrackManagers is updated to show the new step.
        /// </summary>
        public override bool BurnCopy(CheckDiscResult discRes)
        {
            switch (discRes)
            {
                case CheckDiscResult.Empty:
                    Burner.Init(Burner.ProjectType, _DVDSettings.CurrentDrive);
                    Burner.Burn(Converter.SourceQueue.Last().OutputPath, _DVDSettings.DiscName);
                    TrackManagers.Last().State = ProcessState.PrepareToBurn;
                    // From the second copy on, the row name gets a copy number: with
                    // BurnedDiscCount 1 the label is formatted with 2.
                    if (BurnedDiscCount > 0)
                        TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;
                case CheckDiscResult.Erase:
                    Burner.Init(Burner.ProjectType, _DVDSettings.CurrentDrive);
                    // The erase comes first. The row shows Erasing, and the copy name is set the
                    // same way as for a burn.
                    Burner.Erase();
                    TrackManagers.Last().State = ProcessState.Erasing;
                    if (BurnedDiscCount > 0)
                        TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a whole job and returns false when it stops before conversion starts. The order
        /// matters. Counters and rows are reset first. Download rows are created before the disc
        /// row, so the disc row follows them. Burner is set up before PrepareConverterToConvert and
        /// the disc check. When burning, the drive row is added last, and
        /// ConvertTrackPercentChangedHandler and BurnFinishedHandler rely on this when they index
        /// from the end of TrackManagers.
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
            // Rows from an earlier job are cleared so that the indices used below start with the
            // download rows of this job.
            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();
            List<URLTrackBase> urlTracks;
            // Builds the download rows and returns the URL tracks through urlTracks. Both are used
            // further down: the rows go into TrackManagers now, and the tracks go to
            // Downloader.Download.
            var downoaderTrackManagersList = CreateDownloadTrackManagersList(out urlTracks);
            TrackManagers.AddRange(downoaderTrackManagersList);
            // Only tracks that are not URLTrackBase are queued in the converter; URL tracks are
            // left to the downloader.
            for (int i = 0; i < Track.Tracks.Count; i++)
            {
                if (Track.Tracks[i] as URLTrackBase == null)
                    Converter.Tracks.Add(Track.Tracks[i]);
            }


            // The project type stays DVD for every action, and only the target path and the ISO
            // flag differ. SaveFolder keeps the empty path, with isISO false.
            bool isISO = false;
            string path = "";
            BurnProjectType type = BurnProjectType.DVD;
            switch (_DVDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    path = _DVDSettings.CurrentDrive;
                    break;
                case BurnActionEnum.SaveISO:
                    isISO = true;
                    path = _DVDSettings.OutputPath;
                    // When an ISO of that name exists and overwriting is off, the first free
                    // numbered name is used. With movie.iso and movie (1).iso already present, the
                    // target becomes movie (2).iso in OutputDirectory.
                    if (!SettingsBase.RewriteExistenedFile && File.Exists(_DVDSettings.OutputPath))
                    {
                        string fName = Path.GetFileNameWithoutExtension(_DVDSettings.OutputPath);
                        int i = 1;
                        while (File.Exists(Path.Combine(_DVDSettings.OutputDirectory, fName + " (" + i + ").iso")))
                            ++i;
                        path = Path.Combine(_DVDSettings.OutputDirectory, fName + " (" + i + ").iso");
                    }
                    break;
            }
            Burner.Init(type, path, isISO);

            // If preparation fails, the manager is disposed and the job stops here.
            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                Dispose();
                return false;
            }

            if (_DVDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                // An ISO needs room in the output directory for the estimated disc size. The
                // message reports that size in whole megabytes.
                long sizeInBytes = (long)_DVDSettings.TotalDVDSize() * 1;
                if (!_tempFolderManager.CheckFreeSpace(sizeInBytes, _DVDSettings.OutputDirectory))
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
                    Dispose();
                    return false;
                }
            }

            // The disc row. IndexInConverter 0 ties it to converter source 0. Its duration is the
            // join duration when several tracks are joined, otherwise the total duration.
            TrackManager tm = new TrackManager();
            if (JoinSettings.Join && Track.Tracks.Count > 1)
                tm.Duration = Estimator.JoinDuration;
            else
                tm.Duration = SizeEstimator.TotalDuration;
            tm.Name = _DVDSettings.DiscName;
            tm.IndexInConverter = 0;
            TrackManagers.Add(tm);

            // Listening starts before the check so that DeviceArrival can answer any insert-disc
            // dialog the check shows. For Burn, it is turned off again once the check returns.
            ListenToDiscArrival(true);
            CheckDiscResult res = CheckDiscResult.Cancel;
            switch (_DVDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    // Burning to a drive needs a suitable disc now. The save actions write files,
                    // so they go on as if to an empty disc.
                    res = CheckDiscCompilanceToConvertProperties();
                    ListenToDiscArrival(false);
                    break;
                case BurnActionEnum.SaveFolder:
                    // The folder row points at its IFO file, and the ISO row at the ISO path, so
                    // each finished row names what was written.
                    tm.FileName = Path.Combine(_DVDSettings.OutputPath, @"VIDEO_TS\VIDEO_TS.IFO");
                    res = CheckDiscResult.Empty;
                    break;
                case BurnActionEnum.SaveISO:
                    tm.FileName = _DVDSettings.OutputPath;
                    res = CheckDiscResult.Empty;
                    break;
            }

            if (res == CheckDiscResult.Cancel)
            {
                Dispose();
                return false;
            }
            // Filled in only after the disc check, because the check may have changed DVDSize and
            // the disc formats to match the inserted disc.
            tm.FormatProperties = DVDFormatProperties();

            // When burning, a second row stands for the drive and disc. It is the last row, and
            // BurnCopy, BurnFinishedHandler and the finish handler update it through
            // TrackManagers.Last().
            if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
            {
                tm = new TrackManager();
                
                // If the source is on the target drive, the drive holds no blank yet. The row is
                // then named after the chosen disc layer instead of the disc the burner sees.
                if (DiscIsInput)
                    tm.Name = ConvertPropertiesViewModel.DiscLayers[ConvertPropertiesViewModel.DiscLayerIndex];
                else
                    tm.Name = Burner.DiscProperties;

                // The drive's entry from the drive list is shown as the row's format text.
                tm.FormatProperties = _DVDSettings.Drives[_DVDSettings.DriveIndex];
                // All three queue indices are -1, a value that no queue position takes.
                tm.IndexInUploader = -1;
                tm.IndexInConverter = -1;
                tm.IndexInDownloader = -1;
                TrackManagers.Add(tm);
            }
            // Conversion starts right away only when there is nothing to download. Otherwise
            // DownloaderDetectionFinished starts it, and the disc is built after the downloads.
            Downloader.Download(urlTracks);
            if (urlTracks.Count == 0)
            {
                // TrackManagers[0] is the disc row here, because no download rows were added.
                TrackManagers[0].State = ProcessState.Waiting;
                Converter.Convert();
            }
            // Raised on every successful start, whether conversion runs now or after the
            // downloads.
            RaiseConversionStartedEvent();
            return true;
        }

        /// <summary>
        /// Builds the summary text for the disc row: resolution, video bitrate, aspect and frame
        /// rate, then audio codec, bitrate and channels, then the join duration. A video bitrate of
        /// 6,000,000 shows as 6000 Kbps. A missing video or audio format leaves that part out, and
        /// null settings give an empty string.
        /// </summary>
        private string DVDFormatProperties()
        {
            string propetries = "";
            if (_DVDSettings != null)
            {
                if (_DVDSettings.VideoFormat != null)
                {
                    propetries += _DVDSettings.VideoFormat.Width + "x" + _DVDSettings.VideoFormat.Height;
                    propetries += ", " + (_DVDSettings.VideoFormat.Bitrate / 1000) + " Kbps, ";
                    propetries += _DVDSettings.IsWideScreen ? "16:9, " : "4:3, ";
                    // PAL or NTSC follows the options, not the video format.
                    propetries += _options.IsPAL ? "25 fps (PAL) — " : "29.97 fps (NTSC) — ";
                }
                if (_DVDSettings.AudioFormat != null)
                    propetries += Presets.AudioCodecToString(_DVDSettings.AudioFormat.CodecBSTR) + ", " + (_DVDSettings.AudioFormat.Bitrate / 1000) + " Kbps, " + ChannelsToStringConverter.Convert(_DVDSettings.AudioFormat.Channels) + " — ";
                // The duration is added whenever settings exist, even when there is no video or
                // audio format.
                propetries += TimeSpanToStringConverter.Convert(Estimator.JoinDuration, false);
            }
            return propetries;
        }

        /// <summary>
        /// Decides whether the inserted disc can take the project and also sets _finalizePercent.
        /// The disc is compatible when its size equals the project size or it is double layer, and
        /// a standard disc also takes a mini project. In the other cases a standard or mini disc
        /// passes only when CalculateDVDQuality gives Perfect for the join duration on both the
        /// disc size and the project size. Any other disc size fails.
        /// </summary>
        public override bool CheckDiscLayer()
        {
            bool discLiyerIsCompatible;
            // Equal sizes need no further test.
            if (_DVDSettings.DVDSize == Burner.DiscSize)
                discLiyerIsCompatible = true;
            else
                switch (Burner.DiscSize)
                {
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDDoubleLayer:
                        discLiyerIsCompatible = true;
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDStandard:
                        if (_DVDSettings.DVDSize == VideoConverter.Models.DiscSettings.DiscSizes.DVDMini)
                            discLiyerIsCompatible = true;
                        else
                            if (DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, Burner.DiscSize) == VideoConverter.Models.DiscSettings.DiscQualities.Perfect && DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, _DVDSettings.DVDSize) == VideoConverter.Models.DiscSettings.DiscQualities.Perfect)
                            discLiyerIsCompatible = true;
                        else
                            discLiyerIsCompatible = false;
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDMini:
                        if (DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, Burner.DiscSize) == VideoConverter.Models.DiscSettings.DiscQualities.Perfect && DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, _DVDSettings.DVDSize) == VideoConverter.Models.DiscSettings.DiscQualities.Perfect)
                            discLiyerIsCompatible = true;
                        else
                            discLiyerIsCompatible = false;
                        break;
                    default:
                        discLiyerIsCompatible = false;
                        break;
                }
            // _finalizePercent is the share of the project's disc size left free, clamped to
            // 0–100. A project that fills half of a standard DVD gives 50, and one larger than the
            // disc gives 0. For a project size with no capacity constant, sizeMax stays 0 and the
            // earlier value is kept.
            double sizeMax = 0;
            double totalSize = _DVDSettings.TotalDVDSize();
            switch (_DVDSettings.DVDSize)
            {
                case VideoConverter.Models.DiscSettings.DiscSizes.DVDMini:
                    sizeMax = DVDSettings.MiniDVDSize;
                    break;
                case VideoConverter.Models.DiscSettings.DiscSizes.DVDStandard:
                    sizeMax = DVDSettings.StandardDVDSize;
                    break;
                case VideoConverter.Models.DiscSettings.DiscSizes.DVDDoubleLayer:
                    sizeMax = DVDSettings.DoubleLayerDVDSize;
                    break;
                default:
                    break;
            }

            if (sizeMax > 0)
                _finalizePercent = Math.Max(0, Math.Min(100, (double)100 * (1 - totalSize / sizeMax)));
            _logger.Debug("TotalSize = " + totalSize);
            _logger.Debug("FinalizePercent = " + _finalizePercent);
            return discLiyerIsCompatible;
        }

        /// <summary>
        /// Checks only that the estimated total fits the capacity constant for the inserted disc's
        /// size; a disc size with no constant passes. CheckDiscCompilanceToConvertedDVDBD uses it
        /// in place of CheckDiscLayer for an empty disc.
        /// </summary>
        public override bool CheckDiscSize()
        {
            switch (Burner.DiscSize)
            {
                case VideoConverter.Models.DiscSettings.DiscSizes.DVDMini:
                    return DVDSettings.MiniDVDSize >= _DVDSettings.TotalDVDSize();
                case VideoConverter.Models.DiscSettings.DiscSizes.DVDDoubleLayer:
                    return DVDSettings.DoubleLayerDVDSize >= _DVDSettings.TotalDVDSize();
                case VideoConverter.Models.DiscSettings.DiscSizes.DVDStandard:
                    return DVDSettings.StandardDVDSize >= _DVDSettings.TotalDVDSize();
                default:
                    return true;
            }
        }

        /// <summary>
        /// Tells whether any source track is read from the target drive by comparing the first
        /// character of CurrentDrive with the start of each track path. Drive E:\ gives E, and a
        /// video at e:\clips\a.avi matches after upper-casing. DVD title tracks are tested by
        /// folder, video and audio tracks by file name, and slide shows by their audio file name
        /// when one is set. The first match returns true.
        /// </summary>
        public override bool CheckIfDiscIsInput()
        {
            // Only the first character is used, so CurrentDrive must start with the drive letter.
            // An empty CurrentDrive makes Substring throw.
            var letter = _DVDSettings.CurrentDrive.Substring(0, 1).ToUpper();
            _logger.Debug("drive letter: " + letter);
            foreach (var track in Track.Tracks)
            {
                DVDTitleTrack dvdTrack = track as DVDTitleTrack;
                if (dvdTrack != null)
                {
                    if (dvdTrack.DVDFolder.ToUpper().StartsWith(letter))
                        return true;
                    continue;
                }
                VideoTrack videoTrack = track as VideoTrack;
                if (videoTrack != null)
                {
                    if (videoTrack.FileName.ToUpper().StartsWith(letter))
                        return true;
                    continue;
                }
                AudioTrack audioTrack = track as AudioTrack;
                if (audioTrack != null)
                {
                    if (audioTrack.FileName.ToUpper().StartsWith(letter))
                        return true;
                    continue;
                }
                SlideShowTrack slideShowTrack = track as SlideShowTrack;
                if (slideShowTrack != null && !string.IsNullOrWhiteSpace(slideShowTrack.AudioFileName) && slideShowTrack.AudioFileName.StartsWith(letter))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the disc in the target drive before conversion and returns Empty to burn, Erase
        /// to erase first, or Cancel. Each failed check shows a dialog, and an answer other than
        /// cancel calls this method again. Every retry is therefore a nested call that reads the
        /// disc again. Before returning Empty or Erase, the medium is locked.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            var discType = "DVD";
            var discRewritable = "DVD-R/RW";
            // A CanNotWrite quality means the movie is too long for the chosen size. The dialog
            // shows the length limit, and the job is cancelled whatever the user picks.
            if (_DVDSettings.DiscQuality == VideoConverter.Models.DiscSettings.DiscQualities.CanNotWrite)
            {
                switch (_DVDSettings.DVDSize)
                {
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDMini:
                        DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthMiniInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDStandard:
                        DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthStandardInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDDoubleLayer:
                        DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.BDStandard:
                        DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.BDDoubleLayer:
                        DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                }
                return CheckDiscResult.Cancel;
            }

            // If the source is on the target drive, the disc cannot be checked yet. The medium is
            // locked and the job goes on; the finish handler asks for a writable disc once
            // conversion is done.
            DiscIsInput = CheckIfDiscIsInput();
            if (DiscIsInput)
            {
                // The medium stays locked until AskForWritableDisc unlocks it before ejecting.
                Burner.LockMedium(true);
                return CheckDiscResult.Empty;
            }

            _tracksOpened = false;
            _analogWaitingOpened = false;
            // Disc properties are read on a worker thread that is given the UI culture, so
            // localized text produced there uses the same language.
            Thread discPropertiesChecker = new Thread(CheckDiscPropertiesInSeparateThread);
            discPropertiesChecker.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            discPropertiesChecker.Start();

            // The UI thread waits up to 7 × 100 ms for _tracksOpened, so fast detection skips the
            // waiting window.
            for (int i = 0; !_tracksOpened && i < 7; ++i)
                Thread.Sleep(100);

            // _tracksOpened is tested and _analogWaitingOpened is set while OpeningMutex is held.
            // When no window is needed, the mutex is released at once.
            OpeningMutex.WaitOne();
            if (!_tracksOpened)
            {
                // A modal waiting window that cannot be cancelled is shown while detection goes
                // on. Its Loaded and Closing handlers are attached before ShowDialog.
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");

#pragma warning disable 618
_analogWaiting.InitializeStyle();
#pragma warning restore 618


                _analogWaiting.Text = QuavaLia.DiscDetectingDots;
                _analogWaiting.ShowInTaskbar = false;
                _analogWaiting.CanCancel = false;
                _analogWaiting.AllowsShowAnimation = _analogWaiting.AllowsHideAnimation = false;
                _analogWaiting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The active window becomes the owner if there is one, otherwise the main window.
                Window ownerWnd = Application.Current.MainWindow;
                foreach (var window in Application.Current.Windows)
                {
                    if (((Window)window).IsActive)
                    {
                        ownerWnd = (Window)window;
                        break;
                    }
                }
                _analogWaiting.Owner = ownerWnd;
                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;
                // ShowDialog blocks this thread until the window closes, and Join below then waits
                // for the worker.
                _analogWaiting.ShowDialog();
            }
            else
                OpeningMutex.ReleaseMutex();
            // Join makes sure the worker has finished before the burner's disc type and state are
            // read.
            discPropertiesChecker.Join();
            // Reset before the state switch, which sets it again only for an erase.
            ErasedBeforeBurning = false;
            // No disc, or an unavailable drive: the user is asked for a writable DVD. Any answer
            // other than Cancel, including an OK set by DeviceArrival, runs the check again.
            if (Burner.CurrentDiscType == DiscType.None || Burner.CurrentDiscState == DiscState.Unavailable)
            {
                // Any pending dialog is given Cancel before it is replaced, so _dravotoDialog
                // holds only the newest one.
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleDriveIsEmpty, string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                    return CheckDiscCompilanceToConvertProperties();

                return CheckDiscResult.Cancel;
            }
            // A disc of any type other than DVD also brings the insert-a-writable-DVD dialog,
            // titled with DVD-R/RW.
            if (Burner.CurrentDiscType != DiscType.DVD)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNotDVD, discRewritable), string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                    return CheckDiscCompilanceToConvertProperties();

                return CheckDiscResult.Cancel;
            }
            switch (Burner.CurrentDiscState)
            {
                case DiscState.Empty:
                    // On a fitting blank, the settings take the disc's real size and refresh their
                    // formats to match the inserted disc.
                    if (CheckDiscLayer())
                    {
                        _DVDSettings.DVDSize = Burner.DiscSize;
                        _DVDSettings.UpdateDiscFormats();
                        Burner.LockMedium(true);
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                        return CheckDiscResult.Empty;
                    }
                    else
                    {
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        // The layer does not fit. Cancel or Close stops the job, Retry goes on
                        // with the disc as it is, and any other answer checks again.
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discType), string.Format(QuavaLia.MsgTextWrongDVDMediaType, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        var dialogResult = _dravotoDialog.ShowDravotoDialog();
                        switch (dialogResult)
                        {
                            case DravotoDialogResult.Cancel:
                            case DravotoDialogResult.Close:
                                return CheckDiscResult.Cancel;
                            case DravotoDialogResult.Retry:
                                return CheckDiscResult.Empty;
                            default:
                                return CheckDiscCompilanceToConvertProperties();
                        }
                    }
                // A full write-once disc cannot be used, so the user is asked to insert another
                // disc.
                case DiscState.FullR:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNonRewritable, discType), QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" + string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                    if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                        return CheckDiscCompilanceToConvertProperties();
                    return CheckDiscResult.Cancel;
                case DiscState.FullRW:
                    // A full rewritable disc that fits stays locked while the user confirms the
                    // erase. OK takes the disc's size and returns Erase with ErasedBeforeBurning
                    // set. Cancel unlocks the disc.
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);
                        // The confirmation is owned by the last window in the application's window
                        // list.
                        var dialog = DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1], QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.OK_Cancel, DravotoDialogIcon.Warning);
                        if (dialog == DravotoDialogResult.OK)
                        {
                            _DVDSettings.DVDSize = Burner.DiscSize;
                            _DVDSettings.UpdateDiscFormats();
                            if (_dravotoDialog != null)
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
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
                        // Here, Retry erases and goes on even though the layer check failed.
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discType), string.Format(QuavaLia.MsgTextWrongDVDMediaType, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        var dialogResult = _dravotoDialog.ShowDravotoDialog();
                        switch (dialogResult)
                        {
                            case DravotoDialogResult.Cancel:
                            case DravotoDialogResult.Close:
                                return CheckDiscResult.Cancel;
                            case DravotoDialogResult.Retry:
                                ErasedBeforeBurning = true;
                                return CheckDiscResult.Erase;
                            default:
                                return CheckDiscCompilanceToConvertProperties();
                        }
                    }
                // An unformatted disc is formatted only after OK. Every window except the main
                // view is disabled while FormatDisc runs and enabled again afterwards, and the
                // medium is unlocked either way. A successful format runs the whole check again.
                case DiscState.NeedFormat:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleFormatDisc, string.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.OK_Cancel, DravotoDialogIcon.Error);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    FormatDiscResult res = FormatDiscResult.Cancel;
                    foreach (Window frame in Application.Current.Windows)
                    {
                        if (frame != MainView._MainView)
                            frame.IsEnabled = false;
                    };
                    res = Burner.FormatDisc();
                    foreach (Window frame in Application.Current.Windows)
                    {
                        if (frame != MainView._MainView)
                            frame.IsEnabled = true;
                    }
                    Burner.LockMedium(false);
                    switch (res)
                    {
                        case FormatDiscResult.OK:
                            return CheckDiscCompilanceToConvertProperties();
                        case FormatDiscResult.Cancel:
                        case FormatDiscResult.Cannot:
                            return CheckDiscResult.Cancel;
                    }
                    // A format result not listed above also cancels.
                    return CheckDiscResult.Cancel;
            }

            // Disc states not handled above cancel the job.
            return CheckDiscResult.Cancel;
        }

        /// <summary>
        /// The disc check used after conversion, when the source was read from the target drive and
        /// a writable disc is now wanted. It follows CheckDiscCompilanceToConvertProperties, but
        /// does not test whether the source is on the drive, judges an empty disc by CheckDiscSize,
        /// and leaves DVDSize as it is. For an erase it returns Erase without setting
        /// ErasedBeforeBurning; the caller sets that from the result.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            var discType = "DVD";
            var discRewritable = "DVD-R/RW";
            if (_DVDSettings.DiscQuality == VideoConverter.Models.DiscSettings.DiscQualities.CanNotWrite)
            {
                switch (_DVDSettings.DVDSize)
                {
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDMini:
                        // These dialogs have no owner window, and their answer is ignored: the
                        // result is Cancel.
                        DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthMiniInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDStandard:
                        DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthStandardInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.DVDDoubleLayer:
                        DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.BDStandard:
                        DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.BDDoubleLayer:
                        DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie, string.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        break;
                }
                return CheckDiscResult.Cancel;
            }

            // Same detection handshake as before conversion: a worker thread, a wait of up to 700
            // ms, then the waiting window if detection is still running.
            _tracksOpened = false;
            _analogWaitingOpened = false;
            Thread discPropertiesChecker = new Thread(CheckDiscPropertiesInSeparateThread);
            discPropertiesChecker.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            discPropertiesChecker.Start();

            for (int i = 0; !_tracksOpened && i < 7; ++i)
                Thread.Sleep(100);

            OpeningMutex.WaitOne();
            if (!_tracksOpened)
            {
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");

#pragma warning disable 618
_analogWaiting.InitializeStyle();
#pragma warning restore 618

                _analogWaiting.Text = QuavaLia.DiscDetectingDots;
                _analogWaiting.ShowInTaskbar = false;
                _analogWaiting.CanCancel = false;
                _analogWaiting.AllowsShowAnimation = _analogWaiting.AllowsHideAnimation = false;
                _analogWaiting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                Window ownerWnd = Application.Current.MainWindow;
                foreach (var window in Application.Current.Windows)
                {
                    if (((Window)window).IsActive)
                    {
                        ownerWnd = (Window)window;
                        break;
                    }
                }
                _analogWaiting.Owner = ownerWnd;
                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;
                _analogWaiting.ShowDialog();
            }
            else
                OpeningMutex.ReleaseMutex();
            discPropertiesChecker.Join();
            ErasedBeforeBurning = false;
            // No disc, or an unavailable drive, after conversion: the user is asked again for a
            // writable DVD.
            if (Burner.CurrentDiscType == DiscType.None || Burner.CurrentDiscState == DiscState.Unavailable)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleDriveIsEmpty, string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                    return CheckDiscCompilanceToConvertedDVDBD();

                return CheckDiscResult.Cancel;
            }
            // A disc of any type other than DVD asks for a writable DVD again, as before
            // conversion.
            if (Burner.CurrentDiscType != DiscType.DVD)
            {
                if (_dravotoDialog != null)
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNotDVD, discRewritable), string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                    return CheckDiscCompilanceToConvertedDVDBD();

                return CheckDiscResult.Cancel;
            }
            switch (Burner.CurrentDiscState)
            {
                case DiscState.Empty:
                    // An empty disc passes if the estimated size fits its capacity. Otherwise
                    // Retry goes on anyway, and any answer other than Cancel or Close checks
                    // again.
                    if (CheckDiscSize())
                    {
                        Burner.LockMedium(true);
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                        return CheckDiscResult.Empty;
                    }
                    else
                    {
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discType), string.Format(QuavaLia.MsgTextWrongDVDMediaType, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        var dialogResult = _dravotoDialog.ShowDravotoDialog();
                        switch (dialogResult)
                        {
                            case DravotoDialogResult.Cancel:
                            case DravotoDialogResult.Close:
                                return CheckDiscResult.Cancel;
                            case DravotoDialogResult.Retry:
                                return CheckDiscResult.Empty;
                            default:
                                return CheckDiscCompilanceToConvertedDVDBD();
                        }
                    }
                case DiscState.FullR:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNonRewritable, discType), QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" + string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                    if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.Cancel)
                        return CheckDiscCompilanceToConvertedDVDBD();
                    return CheckDiscResult.Cancel;
                // The erase path still uses CheckDiscLayer, so _finalizePercent is refreshed for
                // the new disc.
                case DiscState.FullRW:
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);
                        var dialog = DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1], QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.OK_Cancel, DravotoDialogIcon.Warning);
                        if (dialog == DravotoDialogResult.OK)
                        {
                            if (_dravotoDialog != null)
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                            return CheckDiscResult.Erase;
                        }
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    else
                    {
                        // There is no Retry branch here, so every answer except Cancel and Close
                        // checks the disc again.
                        if (_dravotoDialog != null)
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discType), string.Format(QuavaLia.MsgTextWrongDVDMediaType, discType), DravotoDialogButton.TryAgain_Cancel, DravotoDialogIcon.Error);
                        var dialogResult = _dravotoDialog.ShowDravotoDialog();
                        switch (dialogResult)
                        {
                            case DravotoDialogResult.Cancel:
                            case DravotoDialogResult.Close:
                                return CheckDiscResult.Cancel;
                            default:
                                return CheckDiscCompilanceToConvertedDVDBD();
                        }
                    }
                // Formats as before conversion: confirm, format with the other windows disabled,
                // unlock, and check again only after a successful format.
                case DiscState.NeedFormat:
                    if (_dravotoDialog != null)
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleFormatDisc, string.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.OK_Cancel, DravotoDialogIcon.Error);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    FormatDiscResult res = FormatDiscResult.Cancel;
                    foreach (Window frame in Application.Current.Windows)
                    {
                        if (frame != MainView._MainView)
                            frame.IsEnabled = false;
                    };
                    res = Burner.FormatDisc();
                    foreach (Window frame in Application.Current.Windows)
                    {
                        if (frame != MainView._MainView)
                            frame.IsEnabled = true;
                    }
                    Burner.LockMedium(false);
                    switch (res)
                    {
                        case FormatDiscResult.OK:
                            return CheckDiscCompilanceToConvertedDVDBD();
                        case FormatDiscResult.Cancel:
                        case FormatDiscResult.Cannot:
                            return CheckDiscResult.Cancel;
                    }
                    return CheckDiscResult.Cancel;
            }

            return CheckDiscResult.Cancel;
        }

        /// <summary>
        /// Maps the burner's burn state onto the last row, which is the drive row when burning and
        /// the disc row when saving. A Converting burner shows Burning for a drive and Saving for a
        /// file target. States not listed count as Failed.
        /// </summary>
        public override void BurnFinishedHandler()
        {
            _logger.Debug("BurnFinishedHandler");
            switch (Burner.BurnState)
            {
                case OperationState.Finished:
                    TrackManagers.Last().State = ProcessState.Finished;
                    break;
                case OperationState.Converting:
                    TrackManagers.Last().State = _DVDSettings.BurnAction == BurnActionEnum.Burn ? ProcessState.Burning : ProcessState.Saving;
                    break;
                case OperationState.Cancelled:
                    TrackManagers.Last().State = ProcessState.Cancelled;
                    break;
                default:
                    TrackManagers.Last().State = ProcessState.Failed;
                    break;
            }
            TrackManagerStateChangedCall(TrackManagers.Count - 1);
        }

        /// <summary>
        /// The state is refreshed before the Finished case runs, so the row already shows the
        /// converter's state when the burn step takes over.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);
            var trackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            // Only a Finished source starts the next step; the other states are covered by the
            // refresh above.
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                // The written disc folder is ready for the burn or save step.
                case OperationState.Finished:
                    _logger.Debug("Burning BD/DVD state");
                    // SaveFolder returns here without calling Burner. When any track has a new
                    // codec, the row's file name becomes the converter's output path instead of
                    // the IFO path set in Burn.
                    switch (_DVDSettings.BurnAction)
                    {
                        case BurnActionEnum.SaveFolder:
                            _logger.Info("Save to folder");
                            TrackManagers[trackManagerIndex].State = ProcessState.Saving;
                            if (Track.Tracks.Any(t => t.HasNewCodec))
                                TrackManagers[trackManagerIndex].FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                            TrackManagerStateChangedCall(trackManagerIndex);
                            return;
                        case BurnActionEnum.Burn:
                            _logger.Info("Burn disc");
                            TrackManagers[trackManagerIndex].State = ProcessState.ReadyToBurn;
                            TrackManagerStateChangedCall(trackManagerIndex);
                            break;
                        case BurnActionEnum.SaveISO:
                            _logger.Info("Save to iso");
                            // An existing ISO is deleted when overwriting is allowed. If the
                            // delete throws, overwriting is switched off in SettingsBase, and the
                            // numbered-name search below runs instead.
                            if (File.Exists(_DVDSettings.OutputPath))
                            {
                                if (SettingsBase.RewriteExistenedFile)
                                {
                                    try
                                    {
                                        File.Delete(_DVDSettings.OutputPath);
                                    }
                                    catch (Exception)
                                    {
                                        SettingsBase.RewriteExistenedFile = false;
                                    }
                                }
                                if (!SettingsBase.RewriteExistenedFile)
                                {
                                    // The first free name, counting up from name (1).iso, becomes
                                    // both the row's file name and the path Burner is set up with
                                    // again.
                                    var fName = Path.GetFileNameWithoutExtension(_DVDSettings.OutputFileName);
                                    int i = 1;
                                    while (File.Exists(Path.Combine(_DVDSettings.OutputDirectory, fName + " (" + i + ").iso")))
                                        ++i;
                                    TrackManagers[trackManagerIndex].FileName = Path.Combine(_DVDSettings.OutputDirectory, fName + " (" + i + ").iso");
                                    Burner.Init(Burner.ProjectType, TrackManagers[trackManagerIndex].FileName, true);
                                }
                            }
                            break;
                    }
                    // When the source was on the target drive, that drive still holds it. The disc
                    // is ejected, a writable one is asked for and checked with the post-conversion
                    // check, and the result sets ErasedBeforeBurning. Any other outcome, or
                    // declining the request, cancels the job.
                    if (DiscIsInput)
                    {
                        _logger.Info("Disc is input");
                        if (AskForWritableDisc())
                        {
                            var checkdiscres = CheckDiscCompilanceToConvertedDVDBD();
                            switch (checkdiscres)
                            {
                                case CheckDiscResult.Empty:
                                    {
                                        ErasedBeforeBurning = false;
                                        // Burner.DiscProperties now describes the newly inserted
                                        // disc, so the drive row takes that name.
                                        TrackManagers.Last().Name = Burner.DiscProperties;
                                        break;
                                    }
                                case CheckDiscResult.Erase:
                                    {
                                        ErasedBeforeBurning = true;
                                        TrackManagers.Last().Name = Burner.DiscProperties;
                                        break;
                                    }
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
                    }
                    // An erase comes first when the disc check chose it. Otherwise the converter
                    // output is passed to Burner under DiscName, and for SaveISO this goes to the
                    // ISO path given to Burner.Init. Only a drive burn marks the last row
                    // PrepareToBurn.
                    if (ErasedBeforeBurning)
                    {
                        Burner.Erase();
                        TrackManagers.Last().State = ProcessState.Erasing;
                    }
                    else
                    {
                        Burner.Burn(Converter.SourceQueue[sourceIndex].OutputPath, _DVDSettings.DiscName);
                        if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
                            TrackManagers.Last().State = ProcessState.PrepareToBurn;
                    }
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
            }
        }

        /// <summary>
        /// The source disc is ejected and a writable one asked for (a WPF dialog, kept out of the finish handler); true when
        /// the user goes on.
        /// </summary>
        private bool AskForWritableDisc()
        {
            // Any pending dialog is given Refresh before the new one replaces it. Listening starts
            // before the eject so that DeviceArrival can answer with OK when a disc goes in, and
            // the medium is unlocked before the eject. Only an OK result returns true.
            if (_dravotoDialog != null)
                _dravotoDialog.SetDialogResult(DravotoDialogResult.Refresh);
            _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleConversionIsComplete, string.Format(QuavaLia.MsgTextInsertWritableDVD, "DVD"), DravotoDialogButton.TryAgain_Cancel);
            ListenToDiscArrival(true);
            Burner.LockMedium(false);
            Burner.FoxBurner.EjectDevice();
            return _dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.OK;
        }

        /// <summary>
        /// Writes the converter's overall progress to the disc row, counted from the end of the
        /// list. It is second to last when burning, because the drive row follows it, and last
        /// otherwise. For an ISO the value is halved: Progress 80 shows 40.
        /// </summary>
        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            int trackManagerIndex;
            if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
                trackManagerIndex = TrackManagers.Count - 2;
            else
                trackManagerIndex = TrackManagers.Count - 1;
            if (_DVDSettings.BurnAction == BurnActionEnum.SaveISO)
                TrackManagers[trackManagerIndex].Percent = Converter.Progress / 2;
            else
                TrackManagers[trackManagerIndex].Percent = Converter.Progress;
            TrackManagerPercentChangedCall(trackManagerIndex);
        }

        /// <summary>
        /// Refreshes the row tied to this source: format summary, percent, and a state mapped from
        /// the source's state. ISO rows keep the halved value from
        /// ConvertTrackPercentChangedHandler instead of the raw source percent. States not listed,
        /// such as Converting, leave the row's state unchanged, but the row is reported as changed
        /// in every case.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            var trackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            TrackManagers[trackManagerIndex].FormatProperties = DVDFormatProperties();
            if (_DVDSettings.BurnAction != BurnActionEnum.SaveISO)
                TrackManagers[trackManagerIndex].Percent = Converter.SourceQueue[sourceIndex].Percent;
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Waiting:
                    TrackManagers[trackManagerIndex].State = ProcessState.Waiting;
                    break;
                case OperationState.Finished:
                    TrackManagers[trackManagerIndex].State = ProcessState.Converted;
                    break;
                case OperationState.Cancelled:
                    TrackManagers[trackManagerIndex].State = ProcessState.Cancelled;
                    break;
                case OperationState.Error:
                    TrackManagers[trackManagerIndex].State = ProcessState.Error;
                    break;
                case OperationState.Paused:
                    TrackManagers[trackManagerIndex].State = ProcessState.Paused;
                    break;
            }
            TrackManagerStateChangedCall(trackManagerIndex);
        }

        /// <summary>
        /// Runs once downloads have been detected. It works out the temp and output space, cancels
        /// if either is short, gives each detected download a temp file name, then starts
        /// conversion.
        /// </summary>
        public override void DownloaderDetectionFinished(object sizeInBytesObj)
        {
            // The argument must be a boxed long; any other boxed type throws InvalidCastException
            // here.
            long sizeInBytes = (long)sizeInBytesObj;
            _logger.Info("DownloaderDetectionFinished");
            long tempFolderSize = sizeInBytes;
            long outputFolderSize = 0;
            // Temp space covers the downloads plus the disc size twice for Burn and SaveISO, and
            // once for SaveFolder. File targets also need one disc size in the output directory.
            // With 1 GB of downloads and a 4 GB disc, Burn needs 9 GB of temp space and no output
            // space.
            switch (_DVDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    tempFolderSize += (long)(_DVDSettings.TotalDVDSize() * 2);
                    break;
                case BurnActionEnum.SaveFolder:
                    tempFolderSize += (long)_DVDSettings.TotalDVDSize();
                    outputFolderSize += (long)_DVDSettings.TotalDVDSize();
                    break;
                case BurnActionEnum.SaveISO:
                    tempFolderSize += (long)(_DVDSettings.TotalDVDSize() * 2);
                    outputFolderSize += (long)_DVDSettings.TotalDVDSize();
                    break;
            }
            // A short output directory cancels the job and sends DownloadingFinished through the
            // mediator. The same happens below when the temp folder cannot be made.
            if (outputFolderSize > 0 && !_tempFolderManager.CheckFreeSpace(outputFolderSize, _DVDSettings.OutputDirectory))
            {
                DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, outputFolderSize / 1024 / 1024));
                Cancel();
                ConverterCommon.Tools.Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.DownloadingFinished, null);
                return;
            }
            if (CreateTempFolder(tempFolderSize))
            {
                // Downloads in Error keep their file name, and the rest get a path in the temp
                // folder. An output of clip.mp4 with a webm source becomes clip.webm.
                for (int i = 0; i < Downloader.Tracks.Count; ++i)
                {
                    if (Downloader.DownloadSourceQueue[i].State != OperationState.Error)
                    {
                        // Downloads that were detected are sent to the temp folder under the
                        // output name with the source extension. When MP3 output is chosen and the
                        // audio is to be extracted, the audio extension is used instead.
                        var fileName = Path.GetFileNameWithoutExtension(((Track)Downloader.Tracks[i]).OutputFileName) + "." + Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
                        if (SettingsBase.CurrentFormat == "MP3" &&
                            Downloader.DownloadSourceQueue[i].TryExtractAudio)
                        {
                            fileName = Path.ChangeExtension(fileName, Downloader.DownloadSourceQueue[i].QualityInfo.ExtractAudioExtension);
                        }
                        // ContainsUnwantedSymbols edits fileName in place through ref before it is
                        // joined to the temp folder path.
                        ConverterBase.ContainsUnwantedSymbols(ref fileName);
                        Downloader.Tracks[i].FileName = Path.Combine(_options.TempFolder, fileName);
                    }
                }
                // the disc is built once the downloaded tracks have joined it
                Converter.Convert();
            }
            else
            {
                Cancel();
                ConverterCommon.Tools.Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.DownloadingFinished, null);
            }
        }

        /// <summary>
        /// Folds the parts into one state by a fixed priority. A pause anywhere wins, then a failed
        /// converter or downloader, then the burner's failures, cancellations, completions and
        /// activity, and last the converter and downloader pair. With the converter Converting, the
        /// downloader Finished, burn and erase Idle, and SaveISO, every burner test fails and the
        /// result is Downloaded.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                if (Converter.State == OperationState.Paused || Downloader.State == OperationState.Paused)
                    return ProcessState.Paused;
                if (Converter.State == OperationState.Failed || Downloader.State == OperationState.Failed)
                    return ProcessState.Error;
                if (Burner != null)
                {
                    if (Burner.BurnState == OperationState.Failed || Burner.EraseState == OperationState.Failed)
                        return ProcessState.Error;
                    if (Burner.BurnState == OperationState.Cancelled)
                        return ProcessState.Cancelled;
                    if (Burner.EraseState == OperationState.Cancelled)
                        return ProcessState.Cancelled;
                    // A finished burn counts as Finished for a drive but Converted for a file
                    // target.
                    if (Burner.BurnState == OperationState.Finished)
                        return _DVDSettings.BurnAction == BurnActionEnum.Burn ? ProcessState.Finished : ProcessState.Converted;
                    if (Burner.EraseState == OperationState.Finished)
                        return ProcessState.FinishedErasing;
                    // Erasing while conversion still runs and nothing is burning yet shows as
                    // EraseBeforeBurning.
                    if (Burner.EraseState == OperationState.Converting && Burner.BurnState == OperationState.Idle && Converter.State == OperationState.Converting)
                        return ProcessState.EraseBeforeBurning;
                    if (Burner.EraseState == OperationState.Waiting)
                        return ProcessState.Erasing;
                    if (Burner.BurnState == OperationState.Converting)
                        return ProcessState.Burning;
                    // A stopped burn shows BurningStopped for a drive and Waiting for file
                    // targets. A waiting burn shows PrepareToBurn or Waiting in the same way.
                    if (Burner.BurnState == OperationState.Stopped)
                        return _DVDSettings.BurnAction == BurnActionEnum.Burn ? ProcessState.BurningStopped : ProcessState.Waiting;
                    if (Burner.BurnState == OperationState.Waiting)
                        return _DVDSettings.BurnAction == BurnActionEnum.Burn ? ProcessState.PrepareToBurn : ProcessState.Waiting;
                    if (Converter.State == OperationState.Converting && _DVDSettings.BurnAction == BurnActionEnum.SaveFolder)
                        return ProcessState.Burning;
                    if (Converter.State == OperationState.Converting && _DVDSettings.BurnAction == BurnActionEnum.Burn && Burner.BurnState == OperationState.Idle)
                        return ProcessState.Waiting;
                }
                // From here, a converter in Waiting returns Waiting or PrepareToStart, depending
                // on the downloader's state. A converter in any other state ends at one of the
                // checks that follow, with Cancelled as the last of them.
                if (Converter.State == OperationState.Waiting && Downloader.State != OperationState.Waiting)
                    return ProcessState.Waiting;
                if (Converter.State == OperationState.Waiting && Downloader.State == OperationState.Waiting)
                    return ProcessState.PrepareToStart;
                if (Converter.State != OperationState.Waiting && Downloader.State == OperationState.Waiting)
                    return ProcessState.PrepareToDownload;
                if (Converter.State == OperationState.Finished)
                    return ProcessState.Converted;
                if (Downloader.State == OperationState.Finished)
                    return ProcessState.Downloaded;
                if (Converter.State == OperationState.Cancelled)
                    return ProcessState.Cancelled;
                if (Downloader.State == OperationState.Cancelled && Converter.State != OperationState.Waiting)
                    return ProcessState.Cancelled;
                if (Converter.State != OperationState.Waiting)
                    return ProcessState.Cancelled;
                return ProcessState.Failed;
            }
        }
    }
}
