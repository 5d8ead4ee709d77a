/*
 * Drives a DVD job from source tracks to one of three outputs: a burned disc, a VIDEO_TS folder or
 * an ISO image. Burn() resets state, builds the TrackManager rows (download rows first, then one
 * conversion row, and in Burn mode a final burn row), checks output space and the target disc,
 * then starts downloads or conversion. Converter events, wired in the constructor, update the
 * conversion row; when conversion succeeds, its output goes to Burner to be erased onto or burned,
 * and burner and downloader callbacks then update the last row. Disc checks detect the disc on a
 * worker thread, coordinated through _tracksOpened and OpeningMutex, and call themselves again to
 * re-detect when the user retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools.Mediator;
using Common.Statistics;
using Dravoto.CustomControls;
using Dravoto.Themes;
using System.Windows.Controls;
using NLog;
using VideoConverter.Views;
using VideoConverter.ViewModels;
using DravotoBurner;
using DiscType = DravotoBurner.DiscType;
using Common;

namespace VideoConverter.Models
{
    /// <summary>
    /// DVD-specific BurnManager. TrackManagers has a fixed layout that several handlers depend on:
    /// in Burn mode the last entry is the burn row and the one before it is the conversion row,
    /// while in folder or ISO mode the conversion row is last.
    /// </summary>
    public class DVDBurnManager : BurnManager
    {
        /// <summary>
        /// One NLog logger shared by every instance. It writes debug traces of the total size and
        /// finalize percentage, and info traces of the chosen output action.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #region DVD.BurnPorperties

        /// <summary>
        /// Job settings passed to the constructor. They are read for the burn action, drive, output
        /// paths and planned disc size, and the disc checks write them when they adopt a detected
        /// disc size.
        /// </summary>
        private readonly DVDSettings _DVDSettings;
        public DVDSettings DVDSettings { get { return _DVDSettings; } }
        /// <summary>
        /// Must be set before Burn() whenever a source track is on the burn drive, because the burn
        /// row then takes its name from DiscLayers at DiscLayerIndex.
        /// </summary>
        public DVDPropertiesViewModel ConvertPropertiesViewModel { get; set; }

        /// <summary>
        /// Created once in the constructor. Burn() re-initialises it and refills its Tracks on
        /// every run instead of creating a new converter.
        /// </summary>
        public DVDConverter Converter { get; set; }

        #endregion

        #region ConstructorPart

        /// <summary>
        /// Subscribes to the converter's finished, state and percent events before any run. Every
        /// converter update therefore reaches this class's handlers, which translate source indices
        /// into TrackManager rows.
        /// </summary>
        public DVDBurnManager(DVDSettings dvdSettings, Downloader downloader = null)
            : base(dvdSettings, downloader)
        {
            _DVDSettings = dvdSettings;
            // One DVDConverter is assigned to both the base-class BaseConverter and this class's
            // Converter, so code in either class drives the same instance.
            BaseConverter = Converter = new DVDConverter(_DVDSettings);
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        #endregion
        
        #region Device manager

        /// <summary>
        /// Handles a disc being inserted. When the letter matches the configured drive and a prompt
        /// is held in _dravotoDialog, it re-reads the disc properties and closes that prompt with
        /// OK, so the waiting disc check carries on as if the user had pressed OK.
        /// </summary>
        public override void DeviceArrival(string letter)
        {
            // Any exception during the match or the property read is swallowed, which leaves the
            // prompt open for the user to answer.
            try
            {
                // Only CurrentDrive is upper-cased, so the match needs an upper-case letter. For
                // example, CurrentDrive "e:\" becomes "E:\", which starts with "E".
                if (_DVDSettings.CurrentDrive.ToUpper().StartsWith(letter))
                {
                    if (_dravotoDialog != null)
                    {
                        Burner.CheckDiscProperties();
                        _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                    }
                }
            }
            catch (Exception)
            { }
        }

        #endregion Device manager
        
        /// <summary>
        /// Asks Options to create a temp folder with room for sizeInBytes, passing
        /// DVDConverter.ContainsBadCharacters as the path check. A null result means failure: the
        /// user is told and false is returned. The required size is shown in whole megabytes by two
        /// integer divisions, so 4,700,000,000 bytes shows as 4482.
        /// </summary>
        public override bool CreateTempFolder(long sizeInBytes)
        {
            if (Options.Instance.CreateTempFolder(sizeInBytes, false, DVDConverter.ContainsBadCharacters) == null)
            {
                DravotoDialog.Show(MainView._MainView,
                    QuavaLia.MsgTitleFailedToCreateTempFolder,
                    QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory +
                    ".\n\n" +
                    string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts one more copy on the disc now in the drive, based on an earlier disc-check
        /// result. Empty burns the last converted output under the disc name; Erase starts an erase
        /// only; any other result returns false without touching the burner. Both accepted paths
        /// re-initialise the burner for the configured drive and set the burn row (the last
        /// TrackManager) to the matching state.
        /// </summary>
        public override bool BurnCopy(CheckDiscResult discRes)
        {
            // check disc state
            switch (discRes)
            {
                case CheckDiscResult.Empty:
                    Burner.Init(Burner.ProjectType, _DVDSettings.CurrentDrive);
                    Burner.Burn(Converter.SourceQueue.Last().OutputPath, _DVDSettings.DiscName);
                    TrackManagers.Last().State = ProcessState.Burning;
                    // From the second copy on, the burn row is relabelled with the disc
                    // description plus a copy number of BurnedDiscCount + 1; with BurnedDiscCount
                    // at 1, the label counts copy 2.
                    if (BurnedDiscCount > 0)
                    {
                        TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                    }
                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    return true;
                case CheckDiscResult.Erase:
                    Burner.Init(Burner.ProjectType, _DVDSettings.CurrentDrive);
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
        /// Sets up and starts a whole job. It returns true once downloads or conversion have
        /// started. It returns false when conversion prep, the ISO free-space check or the disc
        /// check fails or is cancelled, and each of those early returns calls Dispose() first.
        /// Order matters: counters and rows are reset first, the burner is initialised before the
        /// disc check that queries and locks it, and the row list ends up as download rows, the
        /// conversion row and, in Burn mode, the burn row.
        /// </summary>
        public override bool Burn()
        {
            // Per-run counters and flags are cleared so that a previous job's copy count, erase
            // decision or source-in-drive flag cannot carry into this run.
            Init();
            DownloadedFileCount = 0;
            DownloadsCount = 0;
            FillOutputFileNames();
            BurnedDiscCount = 0;
            ErasedBeforeBurning = false;
            DiscIsInput = false;

            // UI - first tracks
            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();
            List<URLTrackBase> downloadList;
            // Builds the rows for URL tracks and returns, through downloadList, the tracks still
            // to download. Its count later decides whether conversion starts at once.
            var downloadManagers = CreateDownloadTrackManagersList(out downloadList);
            TrackManagers.AddRange(downloadManagers);
            // Only non-URL tracks go to the converter here; URL tracks are left to the downloader.
            for (int i = 0; i < Track.Tracks.Count; i++)
            {
                if (!(Track.Tracks[i] is URLTrackBase))
                {
                    Converter.Tracks.Add(Track.Tracks[i]);
                }
            }

            // outputPathOrDrive is the burner's target: the drive for Burn, the ISO path (possibly
            // renumbered) for SaveISO, and an empty string for SaveFolder.
            bool outputIsFile = false;
            string outputPathOrDrive = "";
            BurnProjectType projectType = BurnProjectType.DVD;
            switch (_DVDSettings.BurnAction)
            {
                case DiscSettings.BurnActionEnum.Burn:
                    outputPathOrDrive = _DVDSettings.CurrentDrive;
                    break;
                case DiscSettings.BurnActionEnum.SaveFolder:
                    // do nothing
                    break;
                case DiscSettings.BurnActionEnum.SaveISO:
                    outputIsFile = true;
                    outputPathOrDrive = _DVDSettings.OutputPath;
                    // When rewriting is off and the ISO already exists, the first free numbered
                    // name in OutputDirectory is used. With Movie.iso and Movie (1).iso both
                    // present, the loop stops at i = 2 and picks Movie (2).iso.
                    if (!SettingsBase.RewriteExistenedFile && File.Exists(_DVDSettings.OutputPath))
                    {
                        string filenameWithoutExt = Path.GetFileNameWithoutExtension(_DVDSettings.OutputPath);
                        int i = 1;
                        while (File.Exists(Path.Combine(_DVDSettings.OutputDirectory, filenameWithoutExt + " (" + i + ").iso")))
                        {
                            i++;
                        }
                        outputPathOrDrive = Path.Combine(_DVDSettings.OutputDirectory, filenameWithoutExt + " (" + i + ").iso");
                    }
                    break;
            }

            // The project type is DVD for every action. outputIsFile tells the burner that the
            // target is an image file rather than a drive.
            Burner.Init(projectType, outputPathOrDrive, outputIsFile);

            // convert

            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                Dispose();
                return false;
            }

            // Check free size for burn
            if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.SaveISO)
            {
                // For ISO output, the whole DVD size, truncated to long, must fit in
                // OutputDirectory. A shortage shows the required megabytes and aborts the start.
                var FreeSpace = (long) _DVDSettings.TotalDVDSize();
                if (!Options.CheckFreeSpace(FreeSpace, _DVDSettings.OutputDirectory))
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace,
                        QuavaLia.MsgTextNoFreeSpaceOnOutputPath +
                        ".\n\n" +
                        string.Format(QuavaLia.MsgTextRequiredFreeSpace, FreeSpace / 1024 / 1024));
                    Dispose();
                    return false;
                }
            }

            // This single row stands for the whole converter output, and IndexInConverter 0 lets
            // the converter handlers map source 0 to it. Its duration is the joined length when
            // more than one track is joined, and SettingsBase.TotalDuration otherwise.
            var trackManager = new TrackManager();
            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                trackManager.Duration = SettingsBase.JoinDuration;
            }
            else
            {
                trackManager.Duration = SettingsBase.TotalDuration;
            }
            trackManager.Name = _DVDSettings.DiscName;
            trackManager.IndexInConverter = 0;
            TrackManagers.Add(trackManager);

            // DeviceArrival is subscribed before the disc check, so inserting a disc while a
            // prompt is up closes that prompt with OK. In Burn mode it is removed as soon as the
            // check returns.
            MainView._MainView.DiscArrival += DeviceArrival;

            // disc size is not enough
            var checkResultHeader = CheckDiscResult.Cancel;
            switch (_DVDSettings.BurnAction)
            {
                case DiscSettings.BurnActionEnum.Burn:
                    // Runs the interactive disc check, which can go through several prompts. It
                    // sets DiscIsInput, may adopt the detected disc size and decides
                    // ErasedBeforeBurning.
                    checkResultHeader = CheckDiscCompilanceToConvertProperties();
                    MainView._MainView.DiscArrival -= DeviceArrival;
                    break;
                case DiscSettings.BurnActionEnum.SaveFolder:
                    // Folder and ISO output need no disc, so they count as an empty target. The
                    // row's FileName becomes the VIDEO_TS.IFO inside OutputPath, or the ISO
                    // OutputPath itself.
                    trackManager.FileName = Path.Combine(_DVDSettings.OutputPath, @"VIDEO_TS\VIDEO_TS.IFO");
                    checkResultHeader = CheckDiscResult.Empty;
                    break;
                case DiscSettings.BurnActionEnum.SaveISO:
                    trackManager.FileName = _DVDSettings.OutputPath;
                    checkResultHeader = CheckDiscResult.Empty;
                    break;
            }

            // Cancel here means the movie is too long for the planned disc size or the user backed
            // out of the disc prompts.
            if (checkResultHeader == CheckDiscResult.Cancel)
            {
                Dispose();
                return false;
            }

            // The row's description is filled only after the disc check, because that check can
            // change DVDSize and refresh the formats through UpdateDiscFormats.
            trackManager.FormatProperties = DVDFormatProperties();

            // Create burning trackmanager
            if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
            {
                // A second row represents the burn itself. Handlers reach it through
                // TrackManagers.Last() or Count - 1, and its -1 indices keep it from matching any
                // converter, downloader or uploader source.
                trackManager = new TrackManager();

                // When a source is on the burn drive, no target disc has been inspected yet. The
                // name therefore comes from the disc layer chosen in the properties view instead
                // of Burner.DiscProperties.
                if (DiscIsInput)
                {
                    trackManager.Name = ConvertPropertiesViewModel.DiscLayers[ConvertPropertiesViewModel.DiscLayerIndex];
                }
                else
                {
                    trackManager.Name = Burner.DiscProperties;
                }

                // The row's description is the entry for the selected drive, taken from Drives at
                // DriveIndex.
                trackManager.FormatProperties = _DVDSettings.Drives[_DVDSettings.DriveIndex];
                trackManager.IndexInUploader = -1;
                trackManager.IndexInConverter = -1;
                trackManager.IndexInDownloader = -1;

                TrackManagers.Add(trackManager);
            }

            // Downloads are started first. When there is nothing to download, row 0 is marked
            // Converting and conversion starts immediately; otherwise this method does not start
            // conversion.
            Downloader.Download(downloadList);
            if (downloadList.Count == 0)
            {
                TrackManagers[0].State = ProcessState.Converting;
                Converter.Convert();
            }

            return true;
        }

        /// <summary>
        /// Builds the readable description for the conversion row, for example "720x576, 8000 Kbps,
        /// 16:9, 25 fps (PAL) — ", then the audio codec, its Kbps and the channel text, then the
        /// joined duration. Bitrates are divided by 1000, so 8000000 shows as 8000. A missing video
        /// or audio format drops its part, and null settings give an empty string.
        /// </summary>
        private string DVDFormatProperties()
        {
            string res = "";
            if (_DVDSettings != null)
            {
                if (_DVDSettings.VideoFormat != null)
                {
                    res += _DVDSettings.VideoFormat.Width + "x" + _DVDSettings.VideoFormat.Height;
                    res += ", " + (_DVDSettings.VideoFormat.Bitrate / 1000) + " Kbps, ";
                    res += _DVDSettings.IsWideScreen ? "16:9, " : "4:3, ";
                    // The frame-rate text follows the global PAL option in Options, not a per-job
                    // setting.
                    res += Options.Instance.IsPAL ? "25 fps (PAL) — " : "29.97 fps (NTSC) — ";
                }
                if (_DVDSettings.AudioFormat != null)
                {
                    res += Presets.AudioCodecToString(_DVDSettings.AudioFormat.CodecBSTR) + ", ";
                    res += (_DVDSettings.AudioFormat.Bitrate / 1000) + " Kbps, ";
                    res += ChannelsToStringConverter.Convert(_DVDSettings.AudioFormat.Channels) + " — ";
                }
                res += TimeSpanToStringConverter.Convert(SettingsBase.JoinDuration);
            }
            return res;
        }
        /// <summary>
        /// Decides whether the inserted disc (Burner.DiscSize) can take the job planned for
        /// _DVDSettings.DVDSize. As a side effect, it recomputes _finalizePercent from the planned
        /// size.
        /// </summary>
        public override bool CheckDiscLayer()
        {
            bool res;

            // Accepted cases: the same size as planned; any double-layer disc; a standard disc
            // when the plan was mini, or when the joined duration rates High quality on both
            // sizes; a mini disc only when both sizes rate High. Anything else is rejected, such
            // as a mini disc for a standard plan below High quality.
            if (_DVDSettings.DVDSize == Burner.DiscSize)
            {
                res = true;
            }
            else if (Burner.DiscSize == DiscSettings.DiscSizes.DVDDoubleLayer)
            {
                res = true;
            }
            else if (Burner.DiscSize == DiscSettings.DiscSizes.DVDStandard
                    && (_DVDSettings.DVDSize == DiscSettings.DiscSizes.DVDMini ||
                    (DVDSettings.CalculateDVDQuality(SettingsBase.JoinDuration, Burner.DiscSize)
                            == DiscSettings.DiscQualities.High &&
                    DVDSettings.CalculateDVDQuality(SettingsBase.JoinDuration, _DVDSettings.DVDSize)
                            == DiscSettings.DiscQualities.High)))
            {
                // check if it's fits
                res = true;
            }

            else if (Burner.DiscSize == DiscSettings.DiscSizes.DVDMini
                    && DVDSettings.CalculateDVDQuality(SettingsBase.JoinDuration, Burner.DiscSize)
                            == DiscSettings.DiscQualities.High
                    && DVDSettings.CalculateDVDQuality(SettingsBase.JoinDuration, _DVDSettings.DVDSize)
                            == DiscSettings.DiscQualities.High)
            {
                // check if it's fits
                res = true;
            }
            else
            {
                res = false;
            }

            // count percents for finalize disc
            double discCapasity = 0.0;
            // The finalize percentage is the unused share of the planned disc: 100 × (1 −
            // total/capacity), clamped to 0..100. With a total of 2.35e9 and a capacity of 4.7e9,
            // in the same units, it is 50; an oversize job clamps to 0.
            double totalDVDSize = _DVDSettings.TotalDVDSize();
            switch (_DVDSettings.DVDSize)
            {
                case DiscSettings.DiscSizes.DVDMini:
                    discCapasity = DVDSettings.MiniDVDSize;
                    break;
                case DiscSettings.DiscSizes.DVDStandard:
                    discCapasity = DVDSettings.StandardDVDSize;
                    break;
                case DiscSettings.DiscSizes.DVDDoubleLayer:
                    discCapasity = DVDSettings.DoubleLayerDVDSize;
                    break;
            }
            // For planned sizes outside the three DVD kinds, the capacity stays 0 and
            // _finalizePercent keeps its previous value.
            if (discCapasity > 0)
            {
                _finalizePercent = Math.Max(0, Math.Min(100, 100 * (1 - totalDVDSize / discCapasity)));
            }
            _logger.Debug("TotalSize = " + totalDVDSize);
            _logger.Debug("FinalizePercent = " + _finalizePercent);

            return res;
        }
        /// <summary>
        /// Compares the converted size with the capacity of the disc actually inserted, whereas
        /// CheckDiscLayer reasons about the planned size and quality. A disc size outside the three
        /// DVD kinds passes.
        /// </summary>
        public override bool CheckDiscSize()
        {
            switch (Burner.DiscSize)
            {
                case DiscSettings.DiscSizes.DVDMini:
                    return DVDSettings.MiniDVDSize >= _DVDSettings.TotalDVDSize();
                case DiscSettings.DiscSizes.DVDDoubleLayer:
                    return DVDSettings.DoubleLayerDVDSize >= _DVDSettings.TotalDVDSize();
                case DiscSettings.DiscSizes.DVDStandard:
                    return DVDSettings.StandardDVDSize >= _DVDSettings.TotalDVDSize();
            }
            return true;
        }
        
        /// <summary>
        /// Reports whether any source track is on the burn drive. It compares the drive's first
        /// letter with the start of each track's path, ignoring case, so drive "D:\" and a video
        /// file "d:\movie.avi" give true. An empty track list gives false, slide shows count only
        /// through a non-blank audio file name, and CurrentDrive must not be empty for Substring to
        /// work.
        /// </summary>
        public override bool CheckIfDiscIsInput()
        {
            string drvLetter = _DVDSettings.CurrentDrive.Substring(0, 1).ToUpper();
            _logger.Debug("drive letter: " + drvLetter);
            foreach (Track track in Track.Tracks)
            {
                if (track is DVDTitleTrack && (track as DVDTitleTrack).DVDFolder.ToUpper().StartsWith(drvLetter))
                {
                    return true;
                }
                else if (track is VideoTrack && (track as VideoTrack).FileName.ToUpper().StartsWith(drvLetter))
                {
                    return true;
                }
                else if (track is AudioTrack && (track as AudioTrack).FileName.ToUpper().StartsWith(drvLetter))
                {
                    return true;
                }
                else if (track is SlideShowTrack
                            && !string.IsNullOrWhiteSpace((track as SlideShowTrack).AudioFileName)
                            && (track as SlideShowTrack).AudioFileName.ToUpper().StartsWith(drvLetter))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Interactive target-disc check before conversion. It returns Empty to burn, Erase to
        /// erase first, or Cancel. It first rejects a movie too long for the planned size, then
        /// skips inspection when a source is on the drive, and otherwise detects the disc on a
        /// worker thread and prompts according to disc type and state. A retry calls this method
        /// again, so detection and every check run anew, and each new prompt first closes the one
        /// held in _dravotoDialog with Cancel.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            string str_Disc = "DVD";
            string str_DVD_R = "DVD-R/RW";

            // check movie length
            if (_DVDSettings.DiscQuality == DiscSettings.DiscQualities.CanNotWrite)
            {
                // The warning quotes the hour limit for the planned size, and whatever the size,
                // the result is Cancel.
                switch (_DVDSettings.DVDSize)
                {
                    case DiscSettings.DiscSizes.DVDMini:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthMiniInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.DVDStandard:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthStandardInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.DVDDoubleLayer:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.BDStandard:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                }
                return CheckDiscResult.Cancel;
            }

            // if it's ISO
            DiscIsInput = CheckIfDiscIsInput();
            // With a source in the burn drive, the target cannot be inspected yet. The medium is
            // locked and Empty is returned; the real disc check runs after conversion, in
            // ConvertTrackManageFinishedHandler.
            if (DiscIsInput)
            {
                Burner.LockMedium(true);
                return CheckDiscResult.Empty;
            }
            // check drive
            _tracksOpened = false;
            // Both flags are cleared before the worker starts, because the wait and the window
            // logic below read them.
            _analogWaitingOpened = false;
            // Detection runs on a worker thread so that this thread can show a waiting window if
            // detection is slow. The worker is given this thread's UI culture.
            var discDetectThread = new Thread(CheckDiscPropertiesInSeparateThread);
            discDetectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            discDetectThread.Start();

            // wait
            for (int i = 0; !_tracksOpened && i < 7; i++)
            {
                // Polls at most 7 times at 100 ms, about 0.7 s in total, and stops early once
                // _tracksOpened is set.
                Thread.Sleep(100);
            }

            // The flag is read again while holding OpeningMutex. If it is set, the mutex is
            // released at once and no window appears; otherwise this thread keeps holding it while
            // it opens the modal waiting window.
            OpeningMutex.WaitOne();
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
                // The owner is the first active window, or the main window when none is active, so
                // the centred waiting window appears over the window the user is working in.
                Window lastActiveWindow = Application.Current.MainWindow;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive)
                    {
                        lastActiveWindow = window;
                        break;
                    }
                }
                _analogWaiting.Owner = lastActiveWindow;
                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;
                // ShowDialog blocks this thread until the window closes; this is how the method
                // waits when detection is slow.
                _analogWaiting.ShowDialog();
            }
            else
            {
                OpeningMutex.ReleaseMutex();
            }

            // Join ensures the worker has finished before Burner's disc type and state are read
            // below.
            discDetectThread.Join();

            // The erase decision is cleared on every pass, so only the answer given in the final
            // pass counts.
            ErasedBeforeBurning = false;


            // first dialog "no disc"?
            if (Burner.CurrentDiscType == DiscType.Empty || Burner.CurrentDiscState == DiscState.Empty)
            {
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }
                // Drive empty: the prompt has only an OK button. Pressing it, or inserting a disc
                // (DeviceArrival then closes the prompt with OK), re-runs the whole check. A
                // Cancel result, such as one set when a newer prompt replaces this one, ends the
                // check.
                _dravotoDialog = new DravotoDialog(MainView._MainView,
                    @QuavaLia.MsgTitleDriveIsEmpty,
                    String.Format(QuavaLia.MsgTextInsertWritableDVD, str_Disc),
                    DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                else
                {
                    return CheckDiscCompilanceToConvertProperties();
                }
            }

            // the second check: if it's not a DVD
            if (Burner.CurrentDiscType != DiscType.DVD)
            {
                // Any disc that is not a DVD gets the same retry-or-cancel prompt.
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }
                _dravotoDialog = new DravotoDialog(MainView._MainView,
                    String.Format(QuavaLia.MsgTitleDiscIsNotDVD, str_DVD_R),
                    String.Format(QuavaLia.MsgTextInsertWritableDVD, str_Disc),
                    DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                else
                {
                    return CheckDiscCompilanceToConvertProperties();
                }
            }

            // disc found
            {
                {
                    switch (Burner.CurrentDiscState)
                    {
                        case DiscState.Empty:
                            // The disc is accepted when CheckDiscLayer passes. The plan then
                            // adopts the detected size, the formats are refreshed to match, the
                            // medium is locked and any open prompt is closed with OK.
                            if (CheckDiscLayer())
                            {
                                _DVDSettings.DVDSize = Burner.DiscSize;
                                _DVDSettings.UpdateDiscFormats();

                                Burner.LockMedium(true);

                                if (_dravotoDialog != null)
                                {
                                    _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                                }

                                return CheckDiscResult.Empty;
                            }
                            else
                            {
                                if (_dravotoDialog != null)
                                {
                                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                                }

                                _dravotoDialog = new DravotoDialog(MainView._MainView,
                                     String.Format(QuavaLia.MsgTitleWrongDVDMediaType, str_Disc),
                                     String.Format(QuavaLia.MsgTextWrongDVDMediaType, str_Disc),
                                     DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                                
                                // Wrong media: Cancel or No ends the check, Ignore goes ahead with
                                // this disc, and any other result re-runs the check.
                                var dialogRes = _dravotoDialog.ShowDravotoDialog();
                                switch (dialogRes)
                                {
                                    case DravotoDialogResult.Cancel:
                                    case DravotoDialogResult.No:
                                        // Cancel
                                        return CheckDiscResult.Cancel;
                                    case DravotoDialogResult.Ignore:
                                        // Ignore: encode anyway
                                        return CheckDiscResult.Empty;
                                    default:
                                        // Retry or Ok
                                        return CheckDiscCompilanceToConvertProperties();
                                }
                            }
                        // A full write-once disc cannot be used. The user is asked for another
                        // disc, and OK re-runs the check.
                        case DiscState.FullR:
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                            }
                            _dravotoDialog = new DravotoDialog(MainView._MainView,
                                               String.Format(QuavaLia.MsgTitleDiscIsNonRewritable, str_Disc),
                                               QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" +
                                               String.Format(QuavaLia.MsgTextInsertWritableDVD, str_Disc),
                                               DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                            if(_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                            {
                                return CheckDiscResult.Cancel;
                            }
                            else
                            {
                                return CheckDiscCompilanceToConvertProperties();
                            }
                        // A full rewritable disc that passes CheckDiscLayer is locked and the user
                        // is asked to erase it. OK adopts its size, sets ErasedBeforeBurning and
                        // returns Erase; Cancel unlocks it and ends the check. The question is
                        // owned by the last window in Application.Current.Windows.
                        case DiscState.FullRW:
                            if (CheckDiscLayer())
                            {
                                Burner.LockMedium(true);

                                if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1], QuavaLia.MsgTitleDiscIsNotEmpty,
                                         QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.OkCancel, DravotoDialogIcon.Ask) == DravotoDialogResult.OK)
                                {
                                    _DVDSettings.DVDSize = Burner.DiscSize;
                                    _DVDSettings.UpdateDiscFormats();
                                    
                                    if (_dravotoDialog != null)
                                    {
                                        _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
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
                                if (_dravotoDialog != null)
                                {
                                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                                }

                                _dravotoDialog = new DravotoDialog(MainView._MainView,
                                                   String.Format(QuavaLia.MsgTitleWrongDVDMediaType, str_Disc),
                                                   String.Format(QuavaLia.MsgTextWrongDVDMediaType, str_Disc),
                                                   DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                                var dialogRes = _dravotoDialog.ShowDravotoDialog();
                                switch (dialogRes)
                                {
                                    case DravotoDialogResult.Cancel:
                                    case DravotoDialogResult.No:
                                        // Cancel
                                        return CheckDiscResult.Cancel;
                                    // Ignoring the media warning on a full rewritable disc still
                                    // erases it first.
                                    case DravotoDialogResult.Ignore:
                                        // Ignore: erase anyway
                                        ErasedBeforeBurning = true;
                                        return CheckDiscResult.Erase;
                                    default:
                                        return CheckDiscCompilanceToConvertProperties();
                                }
                            }
                        // A disc that needs formatting is locked, and OK on the prompt formats it
                        // straight away.
                        case DiscState.NeedFormat:
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                            }

                            Burner.LockMedium(true);

                            _dravotoDialog = new DravotoDialog(MainView._MainView,
                                QuavaLia.MsgTitleFormatDisc,
                                String.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.OkCancel, DravotoDialogIcon.Warning);
                            if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                            {
                                Burner.LockMedium(false);
                                return CheckDiscResult.Cancel;
                            }
                            FormatDiscResult res = FormatDiscResult.Cancel;

                            // NEVER EVER CHANGE THIS LOOP TO A LINQ

                            foreach (Window openWindow in Application.Current.Windows)
                            {
                                // Every window except the main one is disabled while FormatDisc
                                // runs, and re-enabled after it returns.
                                if (openWindow != MainView._MainView)
                                {
                                    openWindow.IsEnabled = false;
                                }
                            }
                            // FormatDisc runs on this thread and its result decides the outcome:
                            // OK re-runs the whole check on the formatted disc, while Error or
                            // Cancel ends the check with Cancel.
                            res = Burner.FormatDisc();

                            // NEVER EVER CHANGE THIS LOOP TO A LINQ

                            foreach (Window openWindow in Application.Current.Windows)
                            {
                                if (openWindow != MainView._MainView)
                                {
                                    openWindow.IsEnabled = true;
                                }
                            }
                            
                            // The lock is released after formatting in every outcome; a later pass
                            // locks the disc again if it accepts it.
                            Burner.LockMedium(false);
                            switch (res)
                            {
                                case FormatDiscResult.OK:
                                    // FormatIsOk
                                    return CheckDiscCompilanceToConvertProperties();
                                case FormatDiscResult.Error:
                                case FormatDiscResult.Cancel:
                                    // FormatNotOk
                                    return CheckDiscResult.Cancel;
                            }
                            return CheckDiscResult.Cancel;
                        default:
                            return CheckDiscResult.Cancel;
                    }
                }
            }
        }

        /// <summary>
        /// The same interactive check, called after conversion when a source disc had to leave the
        /// drive. Differences from the pre-conversion check: there is no source-in-drive test; a
        /// blank disc passes on CheckDiscSize and keeps the planned DVDSize; a full rewritable disc
        /// returns Erase without setting ErasedBeforeBurning, which the caller sets from the
        /// result; and Ignore on its media warning retries. Retries call this method, not the
        /// pre-conversion one.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            string str_Disc = "DVD";
            string str_DVD_R = "DVD-R/RW";

            // check movie length
            if (_DVDSettings.DiscQuality == DiscSettings.DiscQualities.CanNotWrite)
            {
                switch (_DVDSettings.DVDSize)
                {
                    case DiscSettings.DiscSizes.DVDMini:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthMiniInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.DVDStandard:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthStandardInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.DVDDoubleLayer:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.BDStandard:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        DravotoDialog.Show(MainView._MainView,
                                                MiroVia.MsgTitleTooLongMovie,
                                                String.Format(QuavaLia.MsgTextTooLongMovie, DVDSettings.DVDMaxLengthDoubleLayerInHours),
                                                DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                        break;
                }
                return CheckDiscResult.Cancel;
            }

            // check drive

            _tracksOpened = false;
            _analogWaitingOpened = false;
            // Detection, the 0.7 s wait and the waiting window work the same way as in the
            // pre-conversion check.
            var discDetectThread = new Thread(CheckDiscPropertiesInSeparateThread);
            discDetectThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            discDetectThread.Start();

            // wait
            for (int i = 0; !_tracksOpened && i < 7; i++)
            {
                Thread.Sleep(100);
            }

            OpeningMutex.WaitOne();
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
                Window lastActiveWindow = Application.Current.MainWindow;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive)
                    {
                        lastActiveWindow = window;
                        break;
                    }
                }
                _analogWaiting.Owner = lastActiveWindow;
                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;
                _analogWaiting.ShowDialog();
            }
            else
            {

                OpeningMutex.ReleaseMutex();
            }

            discDetectThread.Join();

            ErasedBeforeBurning = false;



            // first dialog "no disc"?
            if (Burner.CurrentDiscType == DiscType.Empty || Burner.CurrentDiscState == DiscState.Empty)
            {
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }

                _dravotoDialog = new DravotoDialog(MainView._MainView,
                                   QuavaLia.MsgTitleDriveIsEmpty,
                                   String.Format(QuavaLia.MsgTextInsertWritableDVD, str_Disc),
                                   DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                else
                {
                    return CheckDiscCompilanceToConvertedDVDBD();
                }
            }

            // the second check: if it's not a DVD
            if (Burner.CurrentDiscType != DiscType.DVD)
            {
                if (_dravotoDialog != null)
                {
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                }

                _dravotoDialog = new DravotoDialog(MainView._MainView,
                                   String.Format(QuavaLia.MsgTitleDiscIsNotDVD, str_DVD_R),
                                   String.Format(QuavaLia.MsgTextInsertWritableDVD, str_Disc),
                                   DravotoDialogButton.OK, DravotoDialogIcon.Warning);
               
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                {
                    return CheckDiscResult.Cancel;
                }
                else
                {
                    return CheckDiscCompilanceToConvertedDVDBD();
                }
            }

            // disc found
            {
                {
                    switch (Burner.CurrentDiscState)
                    {
                        case DiscState.Empty:
                            // Here the test is whether the converted output fits the inserted
                            // disc, not quality or the planned layer.
                            if (CheckDiscSize())
                            {
                                Burner.LockMedium(true);
                                if (_dravotoDialog != null)
                                {
                                    _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
                                }
                                return CheckDiscResult.Empty;
                            }
                            else
                            {
                                if (_dravotoDialog != null)
                                {
                                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                                }
                                _dravotoDialog = new DravotoDialog(MainView._MainView,
                                                     String.Format(QuavaLia.MsgTitleWrongDVDMediaType, str_Disc),
                                                     String.Format(QuavaLia.MsgTextWrongDVDMediaType, str_Disc),
                                                     DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                                var dialogRes = _dravotoDialog.ShowDravotoDialog();
                                switch (dialogRes)
                                {
                                    case DravotoDialogResult.Cancel:
                                    case DravotoDialogResult.No:
                                        // Cancel
                                        return CheckDiscResult.Cancel;
                                    case DravotoDialogResult.Ignore:
                                        // Ignore: encode anyway
                                        return CheckDiscResult.Empty;
                                    default:
                                        // Retry or Ok
                                        return CheckDiscCompilanceToConvertedDVDBD();

                                }
                            }
                        case DiscState.FullR:
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                            }

                            _dravotoDialog = new DravotoDialog(MainView._MainView,
                                               String.Format(QuavaLia.MsgTitleDiscIsNonRewritable, str_Disc),
                                               QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" +
                                               String.Format(QuavaLia.MsgTextInsertWritableDVD, str_Disc),
                                               DravotoDialogButton.OK, DravotoDialogIcon.Warning);

                            if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                            {
                                return CheckDiscResult.Cancel;
                            }
                            else
                            {
                                return CheckDiscCompilanceToConvertedDVDBD();
                            }
                        case DiscState.FullRW:
                            if (CheckDiscLayer())
                            {
                                // A full rewritable disc still goes through CheckDiscLayer here,
                                // then through the erase question.
                                Burner.LockMedium(true);

                                if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1], QuavaLia.MsgTitleDiscIsNotEmpty,
                                         QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.OkCancel, DravotoDialogIcon.Ask) == DravotoDialogResult.OK)
                                {
                                    if (_dravotoDialog != null)
                                    {
                                        _dravotoDialog.SetDialogResult(DravotoDialogResult.OK);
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

                                _dravotoDialog = new DravotoDialog(MainView._MainView,
                                                   String.Format(QuavaLia.MsgTitleWrongDVDMediaType, str_Disc),
                                                   String.Format(QuavaLia.MsgTextWrongDVDMediaType, str_Disc),
                                                   DravotoDialogButton.OK, DravotoDialogIcon.Warning);
                                var dialogRes = _dravotoDialog.ShowDravotoDialog();
                                switch (dialogRes)
                                {
                                    case DravotoDialogResult.Cancel:
                                    case DravotoDialogResult.No:
                                        // Cancel
                                        return CheckDiscResult.Cancel;
                                    // There is no Ignore case here, so an Ignore result lands in
                                    // this branch and re-runs the check.
                                    default:
                                        // Retry or Ok
                                        return CheckDiscCompilanceToConvertedDVDBD();
                                }
                            }
                        case DiscState.NeedFormat:
                            if (_dravotoDialog != null)
                            {
                                _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                            }

                            Burner.LockMedium(true);

                            _dravotoDialog = new DravotoDialog(MainView._MainView,
                                QuavaLia.MsgTitleFormatDisc,
                                String.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.OkCancel, DravotoDialogIcon.Warning);
                            if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                            {
                                Burner.LockMedium(false);
                                return CheckDiscResult.Cancel;
                            }
                            FormatDiscResult res = FormatDiscResult.Cancel;

                            // NEVER EVER CHANGE THIS LOOP TO A LINQ

                            foreach (Window openWindow in Application.Current.Windows)
                            {
                                if (openWindow != MainView._MainView)
                                {
                                    openWindow.IsEnabled = false;
                                }
                            }
                            res = Burner.FormatDisc();

                            // NEVER EVER CHANGE THIS LOOP TO A LINQ

                            foreach (Window openWindow in Application.Current.Windows)
                            {
                                if (openWindow != MainView._MainView)
                                {
                                    openWindow.IsEnabled = true;
                                }
                            }

                            // The disc is unlocked after formatting in every outcome, as in the
                            // pre-conversion check.
                            Burner.LockMedium(false);
                            switch (res)
                            {
                                case FormatDiscResult.OK:
                                    // FormatIsOk
                                    return CheckDiscCompilanceToConvertedDVDBD();
                                case FormatDiscResult.Error:
                                case FormatDiscResult.Cancel:
                                    // FormatNotOk
                                    return CheckDiscResult.Cancel;
                            }
                            return CheckDiscResult.Cancel;
                        default:
                            return CheckDiscResult.Cancel;
                    }
                }
            }
        }


        #region BurnerEvents

        /// <summary>
        /// Maps the burner's final state onto the last row: the burn row in Burn mode, the
        /// conversion row otherwise. Done means SuccessfullyFinished for a disc and
        /// TempFileIsCreated for other actions; any state other than Error, Done or Cancelled
        /// resets the row to Waiting.
        /// </summary>
        public override void BurnFinishedHandler()
        {
            _logger.Debug("BurnFinishedHandler");
            switch (Burner.BurnState)
            {
                case OperationState.Error:
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.BurnWithErrors;
                    break;
                case OperationState.Done:
                    if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
                    {
                        TrackManagers[TrackManagers.Count - 1].State = ProcessState.SuccessfullyFinished;
                    }
                    else
                    {
                        TrackManagers[TrackManagers.Count - 1].State = ProcessState.TempFileIsCreated;
                    }
                    break;
                case OperationState.Cancelled:
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.Cancelled;
                    break;
                default:
                    TrackManagers[TrackManagers.Count - 1].State = ProcessState.Waiting;
                    break;
            }

            TrackManagerStateChangedCall(TrackManagers.Count - 1);
        }

        // converting
        public void UpdateConvertationStatistics(int sourceIndex)
        {
            // Sends conversion statistics for one queue entry, always paired with
            // Converter.Tracks[0], so at least one converter track must exist.
            new ConverterCommon.Statistics.FvcStatisticsCollectorBuilder()
                .WithStatisticsSender(StatisticsSenders.Instance.Conversion)
                .UpdateConversionInfo(Converter.Tracks[0], Converter.SourceQueue[sourceIndex], Options.Instance)
                .GetCollector()
                .SendMessage();
        }

        /// <summary>
        /// Runs when a converter source finishes. The row is refreshed as for any state change and
        /// statistics are sent; then a Done result moves the job on according to the burn action.
        /// SaveFolder stops here, Burn marks the row ready and continues, and SaveISO settles the
        /// final file name; Burn and SaveISO then either erase or burn with the converted output.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);
            // Converter source indices are translated to row indices, because download rows come
            // before the conversion row.
            int _i = TrackManagerIndexByIndexInConverter(sourceIndex);

            UpdateConvertationStatistics(sourceIndex);
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                // An Error result only moves the row with MoveFinishedTrack; no erase or burn
                // follows.
                case OperationState.Error:
                    // make visible for user
                    MoveFinishedTrack(_i);
                    break;
                case OperationState.Done:
                    _logger.Debug("Burning BD/DVD state");
                    switch (_DVDSettings.BurnAction)
                    {
                        case DiscSettings.BurnActionEnum.SaveFolder:
                            _logger.Info("Save to folder");
                            // save to folder
                            TrackManagers[_i].State = ProcessState.TempFileIsCreated;
                            TrackManagerStateChangedCall(_i);
                            return;
                        case DiscSettings.BurnActionEnum.Burn:
                            _logger.Info("Burn disc");
                            // burn disc
                            TrackManagers[_i].State = ProcessState.PreparedToBurning;
                            TrackManagerStateChangedCall(_i);
                            break;
                        case DiscSettings.BurnActionEnum.SaveISO:
                            _logger.Info("Save to iso");
                            // If the ISO name is taken by now, the file is deleted when rewriting
                            // is allowed. A failed delete switches RewriteExistenedFile off, so
                            // the next test picks a numbered name such as Movie (1).iso.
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
                                    int i = 1;
                                    while (File.Exists(Path.Combine(_DVDSettings.OutputDirectory,
                                        Path.GetFileNameWithoutExtension(_DVDSettings.OutputFileName) + " (" + i + ").iso")))
                                    {
                                        i++;
                                    }
                                    // The row's FileName and the burner's target are both set to
                                    // the numbered path, so the path shown and the file written
                                    // match.
                                    TrackManagers[_i].FileName = Path.Combine(_DVDSettings.OutputDirectory,
                                       Path.GetFileNameWithoutExtension(_DVDSettings.OutputFileName) + " (" + i + ").iso");

                                    Burner.Init(Burner.ProjectType, TrackManagers[_i].FileName, true);
                                }
                            }
                            break;
                    }
                    // if we not converted and not burned from disc, but disc is source
                    // we should analyze disc and switch burning before burn
                    if(DiscIsInput)
                    {
                        // With a source still in the drive, the drive is unlocked and ejected and
                        // a prompt asks for a writable DVD, with DeviceArrival subscribed so that
                        // inserting one closes the prompt with OK. Any result other than OK
                        // cancels the job. Otherwise the post-conversion check runs, and its
                        // result sets ErasedBeforeBurning, with anything other than Empty or Erase
                        // cancelling the job.
                        _logger.Info("Disc is input");
                        if (_dravotoDialog != null)
                        {
                            _dravotoDialog.SetDialogResult(DravotoDialogResult.Retry);
                        }
                        _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleConversionIsComplete,
                            String.Format(QuavaLia.MsgTextInsertWritableDVD, "DVD"), DravotoDialogButton.OK);
                        
                        MainView._MainView.DiscArrival += DeviceArrival;
                        Burner.LockMedium(false);

                        Burner.FoxBurner.EjectDevice();
                        if (_dravotoDialog.ShowDravotoDialog() != DravotoDialogResult.OK)
                        {
                            Cancel();
                            return;
                        }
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
                        // The burn row is renamed after the disc that was actually inserted, now
                        // that it has been inspected.
                        TrackManagers.Last().Name = Burner.DiscProperties;
                    }
                    // erase and burn or no?
                    if (ErasedBeforeBurning)
                    {
                        // the disc has to be erased first
                        Burner.Erase();

                        // Only the state changes to Erasing here; no burn is started in this
                        // branch.
                        TrackManagers.Last().State = ProcessState.Erasing;
                    }
                    else
                    {
                        // burn it
                        Burner.Burn(Converter.SourceQueue[sourceIndex].OutputPath, _DVDSettings.DiscName);
                        // The burn reads the finished source's OutputPath. Only Burn mode shows
                        // Burning; an ISO write leaves the row in its conversion state and
                        // continues on the same progress bar.
                        if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
                        {
                            TrackManagers.Last().State = ProcessState.Burning;
                        }
                    }

                    TrackManagerStateChangedCall(TrackManagers.Count - 1);
                    break;
            }
        }

        /// <summary>
        /// Forwards converter progress to the conversion row, which is second to last in Burn mode,
        /// since the burn row follows it, and last otherwise. For ISO output the value is halved,
        /// so conversion fills 0–50 %; for example, Progress 80 shows as 40.
        /// </summary>
        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            int lastTrackIndex;
            if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
            {
                lastTrackIndex = TrackManagers.Count - 2;
            }
            else
            {
                lastTrackIndex = TrackManagers.Count - 1;
            }
            if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.SaveISO)
            {
                // if it's saves to iso - it's 2 progress bars in one
                TrackManagers[lastTrackIndex].Percent = Converter.Progress / 2;
            }
            else
            {
                TrackManagers[lastTrackIndex].Percent = Converter.Progress;
            }

            TrackManagerPercentChangedCall(lastTrackIndex);
        }
        /// <summary>
        /// Refreshes a row from its converter source: the format description, the percent, and a
        /// state mapped from the source's state. Working, Error, Cancelled and Aborted map to row
        /// states; any other source state leaves the row's state unchanged, but the change
        /// notification is still sent.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            int _i = TrackManagerIndexByIndexInConverter(sourceIndex);

            TrackManagers[_i].FormatProperties = DVDFormatProperties();

            // because dvd.iso have 2 progress bar - need to copy progress
            if (_DVDSettings.BurnAction != DiscSettings.BurnActionEnum.SaveISO)
            {
                TrackManagers[_i].Percent = Converter.SourceQueue[sourceIndex].Percent;
            }
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Working:
                    TrackManagers[_i].State = ProcessState.Converting;
                    break;
                case OperationState.Error:
                    TrackManagers[_i].State = ProcessState.ConvertedWithErrors;
                    break;
                case OperationState.Cancelled:
                    TrackManagers[_i].State = ProcessState.Cancelled;
                    break;
                case OperationState.Aborted:
                    TrackManagers[_i].State = ProcessState.ProcessingCancelled;
                    break;
            }

            TrackManagerStateChangedCall(_i);
        }

        /// <summary>
        /// Called once the downloader has measured its sources; the argument must be a boxed long,
        /// or the cast throws. Temp space and output space are worked out separately. Burn needs
        /// downloads + 2×DVD in temp; SaveFolder needs downloads + 1×DVD in temp and 1×DVD in
        /// OutputDirectory; SaveISO needs downloads + 2×DVD in temp and 1×DVD in OutputDirectory.
        /// With 1 GB of downloads and a 4 GB DVD, SaveISO asks for 9 GB of temp space and 4 GB of
        /// output space.
        /// </summary>
        public override void DownloaderDetectionFinished(object sizeInBytesObj)
        {
            long sizeInBytes = (long)sizeInBytesObj;
            _logger.Info("DownloaderDetectionFinished");

            long low_priority_size = sizeInBytes;
            long high_priority_size = 0;
            switch (_DVDSettings.BurnAction)
            {
                case DiscSettings.BurnActionEnum.Burn:
                    // convert + burn
                    low_priority_size += (long)(_DVDSettings.TotalDVDSize() * 2);
                    break;
                case DiscSettings.BurnActionEnum.SaveFolder:
                    // convert
                    low_priority_size += (long)_DVDSettings.TotalDVDSize();
                    high_priority_size += (long)_DVDSettings.TotalDVDSize();
                    break;
                case DiscSettings.BurnActionEnum.SaveISO:
                    // convert
                    // create an iso image from the output folder
                    low_priority_size += (long)(_DVDSettings.TotalDVDSize() * 2);
                    high_priority_size += (long)_DVDSettings.TotalDVDSize();
                    break;
            }
            // Output space is checked first, and a shortage cancels the job and broadcasts
            // NoEnoughSpace through the Mediator. Burn mode skips this check because its
            // high-priority size stays 0.
            if (high_priority_size > 0)
            {
                if (!Options.CheckFreeSpace(high_priority_size, _DVDSettings.OutputDirectory))
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace,
                        QuavaLia.MsgTextNoFreeSpaceOnOutputPath +
                        ".\n\n" +
                        string.Format(QuavaLia.MsgTextRequiredFreeSpace, high_priority_size / 1024 / 1024));
                    Cancel();
                    Mediator.Instance.NotifyColleagues(ViewModelMessage.NoEnoughSpace, null);
                    return;
                }
            }

            // CreateTempFolder reports its own failure to the user. On failure the job is
            // cancelled and NoEnoughSpace is broadcast, as above.
            if (CreateTempFolder(low_priority_size))
            {
                // store location where to download track
                for (int i = 0; i < Downloader.Tracks.Count; i++)
                {
                    // Each download that has not failed is given a file in the temp folder, named
                    // from its output name with the quality's extension; "clip.mp4" with extension
                    // "webm" becomes "clip.webm". For MP3 jobs that extract audio, the extraction
                    // extension replaces it. The name is cleaned by ContainsUnwantedSymbols before
                    // it is combined with TempFolder.
                    if (Downloader.DownloadSourceQueue[i].State != OperationState.Error)
                    {
                        string formatted_name = Path.GetFileNameWithoutExtension(
                            Downloader.Tracks[i].OutputFileName) + "." +
                            Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
                        if (SettingsBase.CurrentFormat == "MP3" && Downloader.DownloadSourceQueue[i].TryExtractAudio)
                        {
                            formatted_name = Path.ChangeExtension(formatted_name, Downloader.DownloadSourceQueue[i].QualityInfo.ExtractAudioExtension);
                        }
                        ConverterBase.ContainsUnwantedSymbols(ref formatted_name);
                        Downloader.Tracks[i].FileName = Path.Combine(Options.Instance.TempFolder, formatted_name);
                    }
                }
                return;
            }
            Cancel();
            Mediator.Instance.NotifyColleagues(ViewModelMessage.NoEnoughSpace, null);
        }
        #endregion BurnerEvents

        /// <summary>
        /// Overall job state, taken from the converter, downloader and burner states in a fixed
        /// priority. An abort or failure in the converter or downloader wins, then burner outcomes,
        /// then the mix of converter and downloader activity. In Burn mode, with conversion Done
        /// and both erase and burn Waiting, the job reads Converting; once an erase is Done while
        /// the burn is still Waiting, it reads Erased.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                if (Converter.State == OperationState.Aborted || Downloader.State == OperationState.Aborted)
                {
                    return ProcessState.ProcessingCancelled;
                }
                else if (Converter.State == OperationState.Failed || Downloader.State == OperationState.Failed)
                {
                    return ProcessState.ProcessingCancelledWithErrors;
                }

                // Burner states are skipped entirely while Burner is null.
                if (Burner != null)
                {
                    if (Burner.BurnState == OperationState.Failed || Burner.EraseState == OperationState.Failed)
                    {
                        return ProcessState.ProcessingCancelledWithErrors;
                    }
                    else if (Burner.BurnState == OperationState.Cancelled)
                    {
                        return ProcessState.Cancelled;
                    }
                    else if (Burner.EraseState == OperationState.Cancelled)
                    {
                        return ProcessState.Cancelled;
                    }
                    else if (Burner.BurnState == OperationState.Error)
                    {
                        if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
                        {
                            return ProcessState.BurnWithErrors;
                        }
                        else
                        {
                            return ProcessState.ConvertedWithErrors;
                        }
                    }
                    else if (Burner.EraseState == OperationState.Error)
                    {
                        return ProcessState.EraseWithErrors;
                    }
                    else if (Burner.EraseState == OperationState.Done && Burner.BurnState == OperationState.Waiting &&
                             Converter.State == OperationState.Done)
                    {
                        return ProcessState.Erased;
                    }
                    else if (Burner.EraseState == OperationState.Working)
                    {
                        return ProcessState.Erasing;
                    }
                    else if (Burner.BurnState == OperationState.Done)
                    {
                        return ProcessState.SuccessfullyFinished;
                    }
                    else if (Burner.BurnState == OperationState.Paused)
                    {
                        // Outside Burn mode, a Paused or Working burner reads as Converting,
                        // because ISO creation is shown as the second half of the conversion.
                        if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
                        {
                            return ProcessState.BurningPaused;
                        }
                        else
                        {
                            return ProcessState.Converting;
                        }
                    }
                    else if (Burner.BurnState == OperationState.Working)
                    {
                        if (_DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn)
                        {
                            return ProcessState.Burning;
                        }
                        else
                        {
                            return ProcessState.Converting;
                        }
                    }
                    else if (Converter.State == OperationState.Done &&
                             _DVDSettings.BurnAction == DiscSettings.BurnActionEnum.SaveFolder)
                    {
                        return ProcessState.SuccessfullyFinished;
                    }
                    else if (Converter.State == OperationState.Done &&
                             _DVDSettings.BurnAction == DiscSettings.BurnActionEnum.Burn && Burner.BurnState == OperationState.Waiting)
                    {
                        return ProcessState.Converting;
                    }
                }

                // With no deciding burner state, activity decides. Converter and downloader both
                // Working gives ConvertingDownloading, and only one of them Working gives
                // Converting or Downloading. Error states come next, then Cancelled states, and
                // any other idle converter reads as Cancelled.
                if (Converter.State == OperationState.Working && Downloader.State != OperationState.Working)
                {
                    return ProcessState.Converting;
                }
                else if (Converter.State == OperationState.Working && Downloader.State == OperationState.Working)
                {
                    return ProcessState.ConvertingDownloading;
                }
                else if (Converter.State != OperationState.Working && Downloader.State == OperationState.Working)
                {
                    return ProcessState.Downloading;
                }
                else if (Converter.State == OperationState.Error)
                {
                    return ProcessState.ConvertedWithErrors;
                }
                else if (Downloader.State == OperationState.Error)
                {
                    return ProcessState.DownloadedWithErrors;
                }
                else if (Converter.State == OperationState.Cancelled)
                {
                    return ProcessState.Cancelled;
                }
                else if (Downloader.State == OperationState.Cancelled && Converter.State != OperationState.Working)
                {
                    return ProcessState.Cancelled;
                }
                else if (Converter.State != OperationState.Working)
                {
                    return ProcessState.Cancelled;
                }
                else
                {
                    return ProcessState.Waiting;
                }
            }
        }
    }
}
