/*
 * Runs one Blu-ray job: it gathers the tracks and points the burner at a drive or an ISO path,
 * checks the inserted disc through a series of dialogs, converts, and then saves the folder,
 * writes the ISO, or erases and burns the disc. Progress is kept in TrackManagers, rebuilt by Burn
 * in this order: download rows, one conversion row, and for the Burn action a final burning row.
 * The converter handlers find the conversion row by its position, and the burner finish handler
 * updates the last row, so they depend on that order. The disc checks read the drive on a worker
 * thread, may show a waiting window, and call themselves again after each "insert another disc"
 * dialog until the disc fits or the user cancels.
 */
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.Tools;
using WelroTo;
using Common.DravotoDialogs;
using Dravoto.CustomControls;
using Dravoto.Themes;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Converter;
using VideoConverter.Models.DownloadURL;
using static VideoConverter.Models.DravotoBurner;
using VideoConverter.Views;
using Common;
using Common.Presets;
using Common.Tools;

namespace VideoConverter.Models.Manager
{
    public partial class BDBurnManager : BurnManager
	{
	    /// <summary>
	    /// Read-only access to the settings object given to the constructor. The same reference is
	    /// handed to the base class and to BDConverter, so changes made below, such as setting
	    /// DiscSize or calling UpdateDiscFormats, go through that one object.
	    /// </summary>
	    public BDSettings BDSettings
        { get { return _BDSettings; } }

        /// <summary>
        /// A single logger shared by every instance of this class.
        /// </summary>
        static private NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Builds the BDConverter from the same settings, options and temp folder manager, and
        /// wires its three events to this class's handlers. The downloader is optional and is
        /// passed straight to the base class.
        /// </summary>
        public BDBurnManager(BDSettings bdSettings, IOptions options, Func<bool> needToAddBranding, 
            ITempFolderManager tempFolderManager, LogoJoiner logoJoiner, WatermarkService watermarkService, 
            IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings,
            Downloader downloader = null) : 
            base(bdSettings, options, tempFolderManager, downloader)
        {
            _BDSettings = bdSettings;
            _options = options;
            _tempFolderManager = tempFolderManager;
            // The converter is stored in both BaseConverter and Converter, so base-class code and
            // this class work on the same instance.
            BaseConverter = Converter = new BDConverter(_BDSettings, options, needToAddBranding, 
                _tempFolderManager, logoJoiner, watermarkService, environmentProvider, applicationSettings);

            // These subscriptions are the only route shown by which conversion progress, state and
            // completion reach the track rows.
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        /// <summary>
        /// Reacts to a drive appearing, but only while a dialog is open and the drive matches
        /// CurrentDrive. It refreshes the burner's disc properties and then closes the dialog with
        /// Proceed, which lets the caller waiting on ShowDravotoDialog carry on, for example
        /// AskForWritableDisc. Errors are logged and swallowed so they do not reach the caller that
        /// raised the device notification.
        /// </summary>
        public override void DeviceArrival(string letter)
        {
            try
            {
                // Only CurrentDrive is upper-cased, so the letter must arrive in upper case. For
                // example, "e:\" with letter "E" matches, but with "e" it does not.
                if (_BDSettings.CurrentDrive.ToUpper().StartsWith(letter) && _dravotoDialog != null)
                {
                    Burner.CheckDiscProperties();
                    _dravotoDialog.SetDialogResult(DravotoDialogResult.Proceed);
                }
            }
            catch (System.Exception ex)
            {
               // The exception is only logged; the dialog stays open and the job continues
               // unchanged.
               _logger.ErrorException("DeviceArrival error", ex);
            }

        }

        /// <summary>
        /// Returns false when the temp folder manager cannot provide a folder of the requested
        /// size, after telling the user. The figure shown is the size in whole megabytes by integer
        /// division: 5,368,709,120 bytes / 1024 / 1024 = 5120.
        /// </summary>
        public override bool CreateTempFolder(long sizeInBytes)
        {
            if (_tempFolderManager.CreateTempFolder(sizeInBytes) == null)
            {
                ShowOverMainView(QuavaLia.MsgTitleFailedToCreateTempFolder, QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts the disc step again on the last row with the existing project type and the
        /// current drive, this time not as an ISO. Empty burns the converter's output folder, Erase
        /// only erases, and any other result returns false without touching the burner.
        /// </summary>
        public override bool BurnCopy(CheckDiscResult discRes)
        {
            switch (discRes)
            {
                case CheckDiscResult.Empty:
                    {
                        // Re-initialising with isSaveISO false sends the write to the drive even
                        // if the burner was last set up for an ISO path.
                        Burner.Init(Burner.ProjectType, _BDSettings.CurrentDrive,false);
                        Burner.Burn(Converter.OutputFolder, _BDSettings.DiscName);
                        TrackManagers.Last().State = ProcessState.Burning;
                        if (BurnedDiscCount > 0)
                        {
                            // The copy number is BurnedDiscCount + 1, so after one finished disc
                            // the label reads copy 2. The first disc keeps its original name.
                            TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                        }
                        // Count - 1 is the last row, the one just changed, so listeners refresh
                        // that row.
                        TrackManagerStateChangedCall(TrackManagers.Count - 1);
                        return true;
                    }
                case CheckDiscResult.Erase:
                    {
                        Burner.Init(Burner.ProjectType, _BDSettings.CurrentDrive,false);
                        // Only the erase is started here; the row is marked Erasing and burning is
                        // not started in this branch.
                        Burner.Erase();
                        TrackManagers.Last().State = ProcessState.Erasing;
                        if (BurnedDiscCount > 0)
                        {
                            TrackManagers.Last().Name = Burner.DiscProperties + " (" + string.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
                        }
                        TrackManagerStateChangedCall(TrackManagers.Count - 1);
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Starts the whole job. It resets counters and rows, sends URL tracks to the downloader
        /// and local tracks to the converter, sets the burner target and prepares the converter.
        /// For ISO output it checks free space. It then adds the conversion row, checks the disc
        /// for the Burn action, adds the burning row, starts downloads, and begins converting at
        /// once when there is nothing to download. Every failure path calls Dispose and returns
        /// false.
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
            // Clearing before AddRange makes the download rows come first, which the
            // position-based row lookups in the handlers rely on.
            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();
            
            List<URLTrackBase> URLTracks;
            // URLTracks is filled as an out value and used below both to start downloads and to
            // decide whether conversion can start now.
            var downloadManagers = CreateDownloadTrackManagersList(out URLTracks);
            TrackManagers.AddRange(downloadManagers);
            // URL tracks are left out of the converter here because they have not been downloaded
            // yet.
            for (int i = 0; i < Track.Tracks.Count; i++)
            {
                if (!(Track.Tracks[i] is URLTrackBase))
                    Converter.Tracks.Add(Track.Tracks[i]);
            }

            bool isSaveISO = false;
            string convertOutputPath = string.Empty;
            // The project type is always BluRay; only the target path and the ISO flag vary with
            // the action.
            DravotoBurner.BurnProjectType burnProjectType = DravotoBurner.BurnProjectType.BluRay;
            // SaveFolder has no case, so for it the burner gets an empty path and isSaveISO stays
            // false.
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    {
                        convertOutputPath = _BDSettings.CurrentDrive;
                    }
                    break;
                case BurnActionEnum.SaveISO:
                    {
                        isSaveISO = true;
                        convertOutputPath = _BDSettings.OutputPath;
                        // When overwriting is off and the file exists, the first free numbered
                        // name in OutputDirectory is used. For example, if "movie.iso" and "movie
                        // (1).iso" exist, the burner target becomes "movie (2).iso". The probe
                        // always adds the ".iso" extension, whatever the original one was.
                        if (!SettingsBase.RewriteExistenedFile && System.IO.File.Exists(_BDSettings.OutputPath))
                        {
                            var name = System.IO.Path.GetFileNameWithoutExtension(_BDSettings.OutputPath);
                            var i = 1;
                            while (System.IO.File.Exists(System.IO.Path.Combine(_BDSettings.OutputDirectory, name + " (" + i + ").iso")))
                            {
                                i++;
                            }
                            convertOutputPath = System.IO.Path.Combine(_BDSettings.OutputDirectory, name + " (" + i + ").iso");
                        }
                    }
                   break;
            }
            // The burner is initialised before the converter is prepared and before any disc check
            // reads burner properties.
            Burner.Init(burnProjectType, convertOutputPath, isSaveISO);
            
            // The full track count, URL tracks included, is passed on.
            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                Dispose();
                return false;
            }

            // For ISO output the converter's estimated size must fit in the output directory. The
            // message shows that size in megabytes.
            if (_BDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                long sizeInBytes = Converter.SizeInBytes;
                if (!_tempFolderManager.CheckFreeSpace(sizeInBytes, _BDSettings.OutputDirectory))
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
                    Dispose();
                    return false;
                }
            }

            // A single row stands for the whole conversion. Its duration is the joined duration
            // when more than one track is joined, otherwise the total duration from the size
            // estimator.
            var ConverTrackManger = new TrackManager();
            if (JoinSettings.Join && Track.Tracks.Count > 1)
                ConverTrackManger.Duration = Estimator.JoinDuration;
            else
                ConverTrackManger.Duration = SizeEstimator.TotalDuration;
            ConverTrackManger.Name = _BDSettings.DiscName;
            // IndexInConverter 0 is the value that ConvertTrackManageFinishedHandler looks up with
            // TrackManagerIndexByIndexInConverter(0).
            ConverTrackManger.IndexInConverter = 0;
            TrackManagers.Add(ConverTrackManger);

            // While listening, DeviceArrival can close an "insert disc" dialog opened by the
            // check. The Burn branch turns listening off again after checking, while SaveFolder
            // and SaveISO leave it on.
            ListenToDiscArrival(true);
            CheckDiscResult discRes = CheckDiscResult.Cancel;
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    // This may show several dialogs and call itself again. It returns Empty, Erase
                    // or Cancel, and it sets DiscIsInput and ErasedBeforeBurning on the way.
                    discRes = CheckDiscCompilanceToConvertProperties();
                    ListenToDiscArrival(false);
                    break;
                case BurnActionEnum.SaveFolder:
                    // For folder and ISO output no disc is involved, so the result is fixed to
                    // Empty and the row shows the output path.
                    ConverTrackManger.FileName = _BDSettings.OutputPath;
                    discRes = CheckDiscResult.Empty;
                    break;
                case BurnActionEnum.SaveISO:
                    ConverTrackManger.FileName = _BDSettings.OutputPath;
                    discRes = CheckDiscResult.Empty;
                    break;
            }
            // Only the Burn action can produce Cancel here, because the other two actions set
            // Empty directly.
            if (discRes == CheckDiscResult.Cancel)
            {
                Dispose();
                return false;
            }

            ConverTrackManger.FormatProperties = _BDSettings.OutputProperties;
           

            // The burning row is appended last, so TrackManagers.Last() in the burner handlers and
            // Count - 2 in the converter handlers point at the right rows. When the source disc is
            // also the target, the name comes from the selected layer entry in
            // ConvertPropertiesViewModel rather than from Burner.DiscProperties. Index -1 ties the
            // row to no uploader, converter or downloader.
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
            {
                var burningTrackManager = new TrackManager()
                    {
                        Name = (DiscIsInput ? ConvertPropertiesViewModel.DiscLayers[ConvertPropertiesViewModel.DiscLayerIndex] : Burner.DiscProperties),
                        FormatProperties = _BDSettings.Drives[_BDSettings.DriveIndex],
                        IndexInUploader = -1,
                        IndexInConverter = -1,
                        IndexInDownloader = -1
                    };
                TrackManagers.Add(burningTrackManager);
            }
            // Download is called even when the list is empty.
            Downloader.Download(URLTracks);

            // With no URL tracks, conversion starts now and the first row is marked Converting;
            // that is the conversion row when there are no download rows. Otherwise conversion
            // starts later, in DownloaderDetectionFinished.
            if (URLTracks.Count == 0)
            {
                TrackManagers[0].State = ProcessState.Converting;
                Converter.Convert();
            }
            // The started event is raised in both cases, even when conversion is still waiting for
            // downloads.
            RaiseConversionStartedEvent();
            return true;
        }

        /// <summary>
        /// Tells whether the inserted disc's size suits the selected size. It is true when they are
        /// equal. When they differ, it is true if the disc is double-layer and false if the disc is
        /// standard or any other size. For example, a standard selection on a double-layer disc
        /// gives true, and a double-layer selection on a standard disc gives false.
        /// </summary>
        public override bool CheckDiscLayer()
        {
            bool res = false;
            if (_BDSettings.DiscSize == Burner.DiscSize)
                res = true;
            else
            {
                switch (Burner.DiscSize)
                {
                    case VideoConverter.Models.DiscSettings.DiscSizes.BDStandard:
                        {
                            // This is reached only when the sizes differ and the disc is standard,
                            // so the selected size is not BDStandard here and the result is false.
                            if (_BDSettings.DiscSize == VideoConverter.Models.DiscSettings.DiscSizes.BDStandard)
                                res = true;
                            else
                                res = false;
                        }
                        break;
                    case VideoConverter.Models.DiscSettings.DiscSizes.BDDoubleLayer:
                        res = true;
                        break;
                }
            }
            double totalSize = 0;
            _logger.Debug("TotalSize = " + totalSize);
            return res;
        }

        /// <summary>
        /// Compares the converter's estimated output size with the capacity constant for the
        /// inserted disc's size. A disc size that is neither standard nor double-layer counts as
        /// large enough.
        /// </summary>
        public override bool CheckDiscSize()
        {     
            switch (Burner.DiscSize)
            {
                case VideoConverter.Models.DiscSettings.DiscSizes.BDStandard:
                    return BDSettings.StandardBDSize >= Converter.SizeInBytes;
                case VideoConverter.Models.DiscSettings.DiscSizes.BDDoubleLayer:
                    return BDSettings.DoubleLayerBDSize >= Converter.SizeInBytes;
                default:
                    return true;
            }
        }

        /// <summary>
        /// True when any source track is read from the target drive, which means that disc must be
        /// swapped before writing. Only the first character of CurrentDrive is compared,
        /// upper-cased: for "d:\" the letter is "D", and a track at "D:\movie.m2ts" matches. DVD
        /// title folders, video files and audio files are upper-cased before comparing. A slide
        /// show's audio file name is compared as it is and skipped when blank. Other track kinds
        /// never match, and an empty track list returns false.
        /// </summary>
        public override bool CheckIfDiscIsInput()
        {
            var driveLetter = _BDSettings.CurrentDrive.Substring(0, 1).ToUpper();
            _logger.Debug("drive letter: " + driveLetter);
            foreach (Track t in Track.Tracks)
            {
               if(t is DVDTitleTrack)
                {
                    if ((t as DVDTitleTrack).DVDFolder.ToUpper().StartsWith(driveLetter))
                        return true;
                }
               else if(t is VideoTrack)
                {
                    if ((t as VideoTrack).FileName.ToUpper().StartsWith(driveLetter))
                        return true;
                }
               else if (t is AudioTrack)
                {
                    if ((t as AudioTrack).FileName.ToUpper().StartsWith(driveLetter))
                        return true;
                }
                else if ( t is SlideShowTrack)
                {
                    if (!string.IsNullOrWhiteSpace((t as SlideShowTrack).AudioFileName) && (t as SlideShowTrack).AudioFileName.StartsWith(driveLetter))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the target disc before conversion starts. If the source disc is the target, it
        /// only locks the tray and returns Empty; the real check happens after conversion in
        /// CheckDiscCompilanceToConvertedDVDBD. Otherwise it reads the disc on a worker thread,
        /// shows a waiting window if that is slow, then acts on the disc type and state. Every
        /// "insert another disc" or "change" path calls this method again, so it loops until it
        /// returns Empty, Erase or Cancel.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertProperties()
        {
            // When the output cannot fit on any disc, the user is told and the check ends with
            // Cancel.
            if (_BDSettings.DiscQuality == VideoConverter.Models.DiscSettings.DiscQualities.CanNotWrite)
            {
                DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie, QuavaLia.MsgTextBDTooLongMovie, DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                return CheckDiscResult.Cancel;
            }

            // DiscIsInput is stored on the instance because the finish handler later uses it to
            // decide whether the disc must be swapped.
            DiscIsInput = CheckIfDiscIsInput();
            if (DiscIsInput)
            {
                Burner.LockMedium(true);
                return CheckDiscResult.Empty;
            }

            // These flags are shared with the worker thread and the waiting window's handlers, so
            // they are reset before the thread starts.
            _tracksOpened = false;
            _analogWaitingOpened = false;
            var checkDiscThread = new Thread(CheckDiscPropertiesInSeparateThread);
            // The worker gets the same UI culture, so any text it produces uses the same language
            // as the caller.
            checkDiscThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            checkDiscThread.Start();
            // Waits at most 7 × 100 ms = 0.7 s for the worker to set _tracksOpened. A quick disc
            // read therefore skips the waiting window entirely.
            for (int i = 0; (!_tracksOpened) && (i < 7); i++)
            {
                Thread.Sleep(100);
            }
            // The mutex makes the choice between opening the window and skipping it atomic with
            // respect to the worker. If the read has already finished, the mutex is released at
            // once. In the window branch this method does not release it itself.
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
                // The window is owned by the active window if there is one, otherwise by the main
                // window, so it centres over what the user is looking at.
                Window owner = Application.Current.MainWindow;
                foreach (Window ownerCandidate in Application.Current.Windows)
                {
                    if (ownerCandidate.IsActive)
                    {
                        owner = ownerCandidate;
                        break;
                    }
                }
                _analogWaiting.Owner = owner;
                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;
                // ShowDialog blocks this thread until the window closes. _analogWaitingOpened is
                // set first so other code can tell the window is up.
                _analogWaiting.ShowDialog();
            }
            else
            {
                OpeningMutex.ReleaseMutex();
            }
            // Join guarantees that the burner's disc type and state are final before the checks
            // below read them.
            checkDiscThread.Join();

            ErasedBeforeBurning = false;
            // With no disc, any open dialog is closed with Cancel before a new one replaces it, so
            // only one dialog stays open and DeviceArrival closes the newest one. Cancel ends the
            // check; any other result, including Proceed from a disc arriving, repeats the whole
            // check.
            if ((Burner.CurrentDiscType == DiscType.NoMedia) || (Burner.CurrentDiscState == DravotoBurner.DiscState.NoDisc))
            {
                if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleDriveIsEmpty, string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    return CheckDiscResult.Cancel;
                return CheckDiscCompilanceToConvertProperties();
            }
            else if (Burner.CurrentDiscType != DiscType.BluRay)
            {
                if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNotDVD, "BD-R/RE"), string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    return CheckDiscResult.Cancel;
                return CheckDiscCompilanceToConvertProperties();
            }
            switch (Burner.CurrentDiscState)
            {
                // If the disc's size suits the selection, the disc's size is adopted, the disc
                // formats are refreshed, the tray is locked, any waiting dialog is closed with
                // Proceed, and Empty is returned. Otherwise the user is asked: Cancel or No stops;
                // OK adopts the disc's size and recalculates the output BD properties so
                // conversion targets this disc; any other answer runs the check again.
                case DravotoBurner.DiscState.Empty:
                    {
                        if (CheckDiscLayer())
                        {                           
                            _BDSettings.DiscSize = Burner.DiscSize;
                            _BDSettings.UpdateDiscFormats();
                            Burner.LockMedium(true);
                            if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Proceed);
                            return CheckDiscResult.Empty;
                        }
                        if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                        _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, "Blu-ray"), MiroVia.MsgTextWrongBluRayMediaType,
                                DravotoDialogButton.Cancel_OK_Change, DravotoDialogIcon.Question);
                        DravotoDialogResult res = _dravotoDialog.ShowDravotoDialog();
                        switch (res)
                        {
                            case DravotoDialogResult.Cancel:
                            case DravotoDialogResult.No:
                                return CheckDiscResult.Cancel;
                            case DravotoDialogResult.OK:
                                _BDSettings.DiscSize = Burner.DiscSize;
                                ConvertPropertiesViewModel.CalculateOutputBdProperties();
                                return CheckDiscResult.Empty;
                        }
                        return CheckDiscCompilanceToConvertProperties();
                    }
                // A full non-rewritable disc can never be written, so the only options are to stop
                // or to insert another disc and check again.
                case DravotoBurner.DiscState.FullR:
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNonRewritable, "Blu-ray"),
                            QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" + string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"),
                            DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                        return CheckDiscResult.Cancel;
                    return CheckDiscCompilanceToConvertProperties();
                // A full rewritable disc of a suitable size is locked, and the user is asked to
                // allow erasing. Proceed adopts the disc's size, marks ErasedBeforeBurning and
                // returns Erase. Declining unlocks the tray and returns Cancel. The question is
                // owned by the last window in Application.Current.Windows.
                case DravotoBurner.DiscState.FullRW:
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);
                        if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1],
                          QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase,
                          DravotoDialogButton.Cancel_Proceed, DravotoDialogIcon.Error)
                          == DravotoDialogResult.Proceed)
                        {
                            _BDSettings.DiscSize = Burner.DiscSize;
                            _BDSettings.UpdateDiscFormats();
                            if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Proceed);
                            ErasedBeforeBurning = true;
                            return CheckDiscResult.Erase;
                        }
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    // A rewritable disc of the wrong size: OK adopts its size and recalculates the
                    // output properties, but it still has to be erased first, so Erase is
                    // returned. Cancel or No stops, and any other answer checks again.
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, "Blu-ray"), MiroVia.MsgTextWrongBluRayMediaType,
                            DravotoDialogButton.Cancel_OK_Change, DravotoDialogIcon.Question);
                    DravotoDialogResult dialogResult = _dravotoDialog.ShowDravotoDialog();
                    switch (dialogResult)
                    {
                        case DravotoDialogResult.Cancel:
                        case DravotoDialogResult.No:
                            return CheckDiscResult.Cancel;
                        case DravotoDialogResult.OK:
                            _BDSettings.DiscSize = Burner.DiscSize;
                            ConvertPropertiesViewModel.CalculateOutputBdProperties();
                            ErasedBeforeBurning = true;
                            return CheckDiscResult.Erase;
                    }
                    return CheckDiscCompilanceToConvertProperties();
                // A disc that needs formatting stays locked while the user is asked. Cancel
                // unlocks it and stops. Otherwise every window except the main view is disabled
                // around FormatDisc and re-enabled afterwards, and the tray is unlocked. A result
                // of OK restarts the whole check on the freshly formatted disc; Cancel or any
                // other result stops.
                case DravotoBurner.DiscState.NeedFormat:
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleFormatDisc, string.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK),
                            DravotoDialogButton.Cancel_Proceed, DravotoDialogIcon.Question);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    else
                    {
                        foreach (Window w in Application.Current.Windows)
                        {
                            if (w != MainView._MainView)
                                w.IsEnabled = false;
                        }
                        FormatDiscResult formatRes = Burner.FormatDisc();
                        foreach (Window w in Application.Current.Windows)
                        {
                            if (w != MainView._MainView)
                                w.IsEnabled = true;
                        }
                        Burner.LockMedium(false);
                        switch (formatRes)
                        {
                            case FormatDiscResult.Cancel: return CheckDiscResult.Cancel
                                    ;
                            case FormatDiscResult.OK: return CheckDiscCompilanceToConvertProperties();
                        }
                        return CheckDiscResult.Cancel;
                    }
                default: return CheckDiscResult.Cancel;
            }
        }

        /// <summary>
        /// The check used after conversion when the source disc was the target and has been
        /// swapped. It follows the same sequence as CheckDiscCompilanceToConvertProperties, with
        /// these differences. An empty disc is judged by CheckDiscSize against the finished output
        /// size instead of by layer match. The erase branch changes neither DiscSize nor
        /// ErasedBeforeBurning, since the caller sets ErasedBeforeBurning from the result. A
        /// rewritable disc of the wrong size gets a Yes_No question that can only stop or check
        /// again.
        /// </summary>
        public override CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
        {
            // These two strings only fill the placeholders in the dialog texts.
            var discType = "Blu-ray";
            var formatBDVD = "BD-R/RE";
            if (_BDSettings.DiscQuality == VideoConverter.Models.DiscSettings.DiscQualities.CanNotWrite)
            {
                DravotoDialog.Show(MiroVia.MsgTitleTooLongMovie, QuavaLia.MsgTextBDTooLongMovie, DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                return CheckDiscResult.Cancel;
            }

            // Same worker-thread read with the 0.7 s grace period and waiting window as in
            // CheckDiscCompilanceToConvertProperties.
            _tracksOpened = false;
            _analogWaitingOpened = false;
            var checkDiscThread = new Thread(CheckDiscPropertiesInSeparateThread);
            checkDiscThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            checkDiscThread.Start();
            for (int i = 0; (!_tracksOpened) && (i < 7); i++)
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
                Window owner = Application.Current.MainWindow;
                foreach (Window ownerCandidate in Application.Current.Windows)
                {
                    if (ownerCandidate.IsActive)
                    {
                        owner = ownerCandidate;
                        break;
                    }
                }
                _analogWaiting.Owner = owner;
                _analogWaiting.Loaded += AnalogWaitingDiscPropertiesLoaded;
                _analogWaiting.Closing += AnalogWaitingClosing;
                _analogWaitingOpened = true;
                _analogWaiting.ShowDialog();
            }
            else
            {
                OpeningMutex.ReleaseMutex();
            }
            checkDiscThread.Join();

            ErasedBeforeBurning = false;
            if ((Burner.CurrentDiscType == DiscType.NoMedia) || (Burner.CurrentDiscState == DravotoBurner.DiscState.NoDisc))
            {
                if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleDriveIsEmpty, string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    return CheckDiscResult.Cancel;
                return CheckDiscCompilanceToConvertedDVDBD();
            }
            else if (Burner.CurrentDiscType != DiscType.BluRay)
            {
                if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNotDVD, formatBDVD), string.Format(QuavaLia.MsgTextInsertWritableDVD, discType), DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    return CheckDiscResult.Cancel;
                return CheckDiscCompilanceToConvertedDVDBD();
            }
            switch (Burner.CurrentDiscState)
            {
                case DravotoBurner.DiscState.Empty:
                    // An empty disc large enough for the estimated output is locked and accepted
                    // with Empty, and any waiting dialog is closed with Proceed.
                    if (CheckDiscSize())
                    {
                        Burner.LockMedium(true);
                        if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Proceed);
                        return CheckDiscResult.Empty;
                    }
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType,discType), MiroVia.MsgTextWrongBluRayMediaType,
                            DravotoDialogButton.Cancel_OK_Change, DravotoDialogIcon.Question);
                    DravotoDialogResult res = _dravotoDialog.ShowDravotoDialog();
                    switch (res)
                    {
                        case DravotoDialogResult.Cancel:
                        case DravotoDialogResult.No:
                            return CheckDiscResult.Cancel;
                        // OK adopts the disc's size and recalculates the output BD properties,
                        // then accepts the disc as Empty.
                        case DravotoDialogResult.OK:
                            _BDSettings.DiscSize = Burner.DiscSize;
                            ConvertPropertiesViewModel.CalculateOutputBdProperties();
                            return CheckDiscResult.Empty;
                    }
                    return CheckDiscCompilanceToConvertedDVDBD();
                case DravotoBurner.DiscState.FullR:
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleDiscIsNonRewritable, discType),
                            QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" + string.Format(QuavaLia.MsgTextInsertWritableDVD, discType),
                            DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                        return CheckDiscResult.Cancel;
                    return CheckDiscCompilanceToConvertedDVDBD();
                case DravotoBurner.DiscState.FullRW:
                    // The full rewritable case still uses CheckDiscLayer, not CheckDiscSize,
                    // before offering to erase.
                    if (CheckDiscLayer())
                    {
                        Burner.LockMedium(true);
                        if (DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1],
                                    QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase,
                                    DravotoDialogButton.Cancel_Proceed, DravotoDialogIcon.Error)
                              == DravotoDialogResult.Proceed)
                        {
                            if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Proceed);
                            return CheckDiscResult.Erase;
                        }
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    _dravotoDialog = new DravotoDialog(string.Format(QuavaLia.MsgTitleWrongDVDMediaType, discType), MiroVia.MsgTextWrongBluRayMediaType,
                            DravotoDialogButton.Yes_No, DravotoDialogIcon.Question);
                    DravotoDialogResult dialogResult = _dravotoDialog.ShowDravotoDialog();
                    // Only Cancel and No stop here; every other answer runs the check again.
                    switch (dialogResult)
                    {
                        case DravotoDialogResult.Cancel:
                        case DravotoDialogResult.No:
                            return CheckDiscResult.Cancel;
                    }
                    return CheckDiscCompilanceToConvertedDVDBD();
                // Formatting follows the same lock, disable-windows, format, re-enable, unlock
                // order as in the pre-conversion check, and OK restarts this check.
                case DravotoBurner.DiscState.NeedFormat:
                    if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
                    Burner.LockMedium(true);
                    _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleFormatDisc, string.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK),
                            DravotoDialogButton.Cancel_Proceed, DravotoDialogIcon.Question);
                    if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
                    {
                        Burner.LockMedium(false);
                        return CheckDiscResult.Cancel;
                    }
                    else
                    {
                        foreach (Window w in Application.Current.Windows)
                        {
                            if (w != MainView._MainView)
                                w.IsEnabled = false;
                        }
                        FormatDiscResult formatRes = Burner.FormatDisc();
                        foreach (Window w in Application.Current.Windows)
                        {
                            if (w != MainView._MainView)
                                w.IsEnabled = true;
                        }
                        Burner.LockMedium(false);
                        switch (formatRes)
                        {
                            case FormatDiscResult.Cancel: return CheckDiscResult.Cancel
                                    ;
                            case FormatDiscResult.OK: return CheckDiscCompilanceToConvertedDVDBD();
                        }
                        return CheckDiscResult.Cancel;
                    }
                default: return CheckDiscResult.Cancel;
            }
        }

        /// <summary>
        /// Maps the burner's final state onto the last row. Completed becomes Burned. Finished
        /// becomes Finalizing for a disc burn and Saved for the other actions. Failed becomes
        /// Failed, and anything else becomes None. The last row is the burning row for Burn and the
        /// conversion row otherwise.
        /// </summary>
        public override void BurnFinishedHandler()
        {
            _logger.Debug("BurnFinishedHandler");
            switch (Burner.BurnState)
            {
                case OperationState.Completed:
                    TrackManagers.Last().State = ProcessState.Burned;
                    break;
                case OperationState.Finished:
                    TrackManagers.Last().State = (_BDSettings.BurnAction == BurnActionEnum.Burn) ? ProcessState.Finalizing : ProcessState.Saved;
                    break;
                case OperationState.Failed:
                    TrackManagers.Last().State = ProcessState.Failed;
                    break;
                default:
                    TrackManagers.Last().State = ProcessState.None;
                    break;
            }
            TrackManagerStateChangedCall(TrackManagers.Count - 1);
        }

        /// <summary>
        /// Runs when a conversion source ends. The state handler is called first so the conversion
        /// row shows the source's final state before any disc step starts. After the gate below,
        /// the row is finished according to BurnAction; the source disc is swapped if it was also
        /// the target; then either an erase or a burn is started and the last row is refreshed.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);
            // The one conversion row (source 0's) follows every source.
            int converterIndex = TrackManagerIndexByIndexInConverter(0);
            // Completed means the source is done without a disc step. Once every track has come (a
            // download comes later) and every source is Finished the disc folder is ready for the disc
            // step. Any other state leaves the flow unchanged: the row's file stays the disc.
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Completed: MoveFinishedTrack(converterIndex); return;
                case OperationState.Finished when Converter.Tracks.Count == Converter.TrackCount
                    && Converter.SourceQueue.All(s => s.State == OperationState.Finished): break;
                default: return;
            }

            // Past this point every source is Finished and every expected track has arrived.
            _logger.Debug("Burning BD/DVD state");
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.SaveFolder:
                    _logger.Info("Save to folder");
                    // Folder output needs no further writing, so the row is marked Saved and the
                    // handler ends.
                    TrackManagers[converterIndex].State = ProcessState.Saved;
                    TrackManagerStateChangedCall(converterIndex);
                    return;
                case BurnActionEnum.Burn:
                    _logger.Info("Burn disc");
                    // Disc output marks the conversion row as waiting and falls through to the
                    // erase or burn step below.
                    TrackManagers[converterIndex].State = ProcessState.WaitingForBurning;
                    TrackManagerStateChangedCall(converterIndex);
                    break;
                case BurnActionEnum.SaveISO:
                    _logger.Info("Save to iso");
                    // An existing ISO is deleted when overwriting is allowed. If the delete
                    // throws, the shared SettingsBase.RewriteExistenedFile setting is switched
                    // off, which makes the numbered-name branch below run and stays off
                    // afterwards.
                    if (System.IO.File.Exists(_BDSettings.OutputPath))
                    {
                        if (SettingsBase.RewriteExistenedFile)
                        {
                            try
                            {
                                System.IO.File.Delete(_BDSettings.OutputPath);
                            }
                            catch (System.Exception)
                            {
                                SettingsBase.RewriteExistenedFile = false;
                            }
                        }
                        if (!SettingsBase.RewriteExistenedFile)
                        {
                            // The numbered name is built from OutputFileName, the first free
                            // number counting from 1. For example, "film (1).iso" taken gives
                            // "film (2).iso". The row's FileName and the burner's ISO target are
                            // both moved to it.
                            var name = System.IO.Path.GetFileNameWithoutExtension(_BDSettings.OutputFileName);
                            var i = 1;
                            while (System.IO.File.Exists(System.IO.Path.Combine(_BDSettings.OutputDirectory, name + " (" + i + ").iso")))
                            {
                                i++;
                            }
                            TrackManagers[converterIndex].FileName = System.IO.Path.Combine(_BDSettings.OutputDirectory, name + " (" + i + ").iso");
                            Burner.Init(Burner.ProjectType, TrackManagers[converterIndex].FileName, true);
                        }
                    }
                    break;
            }

            // When the source disc is the target, it is ejected and a writable one requested. The
            // disc is then checked again, and the answer decides between erasing first and writing
            // straight away. Any refusal cancels the whole job.
            if (DiscIsInput)
            {
                _logger.Info("Disc is input");
                if (!AskForWritableDisc())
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
                // The last row takes the new disc's description, replacing the source disc's.
                TrackManagers.Last().Name = Burner.DiscProperties;
            }

            // When the disc must be erased, only the erase is started here and the last row shows
            // Erasing. Otherwise the converter's output folder is written under DiscName, and the
            // row shows Burning only for an actual disc; for an ISO the row state is left as it
            // was.
            if (ErasedBeforeBurning)
            {
                Burner.Erase();
                TrackManagers.Last().State = ProcessState.Erasing;
            }
            else
            {
                Burner.Burn(Converter.OutputFolder, _BDSettings.DiscName);
                if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                    TrackManagers.Last().State = ProcessState.Burning;
            }
            TrackManagerStateChangedCall(TrackManagers.Count - 1);
        }

        /// <summary>
        /// The source disc is ejected and a writable one asked for (a WPF dialog, kept out of the finish handler); true when
        /// one was inserted.
        /// </summary>
        private bool AskForWritableDisc()
        {
            // The old dialog is closed and the new one created before listening starts, so a disc
            // arriving closes the new dialog. The tray is unlocked before ejecting so the locked
            // medium does not keep it shut. The result is true only when the dialog ends with
            // Proceed, the result DeviceArrival sets.
            if (_dravotoDialog != null) _dravotoDialog.SetDialogResult(DravotoDialogResult.Yes);
            _dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleConversionIsComplete, string.Format(QuavaLia.MsgTextInsertWritableDVD, "Blu-ray"), DravotoDialogButton.Yes_No);
            ListenToDiscArrival(true);
            Burner.LockMedium(false);
            Burner.FoxBurner.EjectDevice();
            return _dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Proceed;
        }

        /// <summary>
        /// Copies overall conversion progress to the conversion row. That row is second-to-last for
        /// Burn, because the burning row follows it, and last otherwise. For ISO output the row
        /// shows half of Converter.Progress, so 80 appears as 40.
        /// </summary>
        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            int converterIndex;
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                converterIndex = TrackManagers.Count - 2;
            else
                converterIndex = TrackManagers.Count - 1;
            if (_BDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                TrackManagers[converterIndex].Percent = Converter.Progress / 2;
            }
            else
            {
                TrackManagers[converterIndex].Percent = Converter.Progress;
            }
            TrackManagerPercentChangedCall(converterIndex);
        }

        /// <summary>
        /// Refreshes the conversion row from one source's state. With several tracks the row shows
        /// the overall output properties; with one, it shows that source's video format, audio
        /// format and duration, converted from microseconds to a TimeSpan. Percent is copied except
        /// for ISO output, which keeps the halved scale set by the percent handler. Only
        /// Converting, Completed, Failed and Canceled change the row's state, but listeners are
        /// notified in every case.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            int converterIndex;
            if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                converterIndex = TrackManagers.Count - 2;
            else
                converterIndex = TrackManagers.Count - 1;

            if (Track.Tracks.Count > 1)
                TrackManagers[converterIndex].FormatProperties = _BDSettings.OutputProperties;
            else
                TrackManagers[converterIndex].FormatProperties = FormatProperties(Converter.SourceQueue[sourceIndex].VideoFormat, Converter.SourceQueue[sourceIndex].AudioFormat, MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex].Duration));
            if (_BDSettings.BurnAction != BurnActionEnum.SaveISO)
                TrackManagers[converterIndex].Percent = Converter.SourceQueue[sourceIndex].Percent;
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Converting: TrackManagers[converterIndex].State = ProcessState.Converting; break;
                case OperationState.Completed: TrackManagers[converterIndex].State = ProcessState.Completed; break;
                case OperationState.Failed: TrackManagers[converterIndex].State = ProcessState.Failed; break;
                case OperationState.Canceled: TrackManagers[converterIndex].State = ProcessState.Canceled; break;
            }
            TrackManagerStateChangedCall(converterIndex);
        }

        /// <summary>
        /// Runs once the downloads' sizes are known, and starts conversion if there is room. The
        /// argument must be a boxed long, because the unboxing cast throws for any other boxed
        /// type. The preset is loaded before SizeInBytes is read. Temp space is the download size
        /// plus the converter size: twice the converter size for Burn and ISO, once for a folder.
        /// For example, 1 GB of downloads with a 10 GB conversion for Burn needs 21 GB. Folder and
        /// ISO output also need one converter size free in the output directory.
        /// </summary>
        public override void DownloaderDetectionFinished(Object sizeInBytesObj)
        {
            _logger.Debug("DownloaderDetectionFinished");
            long sizeInBytes = (long)sizeInBytesObj;
            long sizeForTemp = 0;
            Converter.LoadPreset();
            switch (_BDSettings.BurnAction)
            {
                case BurnActionEnum.Burn:
                    sizeInBytes += Converter.SizeInBytes * 2;
                    break;
                case BurnActionEnum.SaveFolder:
                    sizeInBytes += Converter.SizeInBytes;
                    sizeForTemp = Converter.SizeInBytes;
                    break;
                case BurnActionEnum.SaveISO:
                    sizeInBytes += Converter.SizeInBytes * 2;
                    sizeForTemp = Converter.SizeInBytes;
                    break;
            }
            if (sizeForTemp > 0 && !_tempFolderManager.CheckFreeSpace(sizeForTemp, _BDSettings.OutputDirectory))
            {
                DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeForTemp / 1024 / 1024));
                Cancel();
                return;
            }
            // If the temp folder is created, each download not yet completed is given a path in
            // the temp folder, and then conversion starts. If it is not, the job is cancelled.
            if (CreateTempFolder(sizeInBytes))
            {
                for (int i = 0; i < Downloader.Tracks.Count; i++)
                {
                    if (Downloader.DownloadSourceQueue[i].State != OperationState.Completed)
                    {
                        // The name keeps the output file's base name, takes the detected quality's
                        // extension, and is then passed by ref to ContainsUnwantedSymbols, which
                        // can change it before it is joined to the temp folder.
                        string outFileName = System.IO.Path.GetFileNameWithoutExtension(Downloader.Tracks[i].OutputFileName) + "." + Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
                        ConverterBase.ContainsUnwantedSymbols(ref outFileName);
                        Downloader.Tracks[i].FileName = System.IO.Path.Combine(_options.TempFolder, outFileName);
                    }
                }
                Converter.Convert();
                return;
            }
            Cancel();
        }

        /// <summary>
        /// Derives one overall state from the converter, downloader and burner, and the first rule
        /// that matches wins, so the order matters. Cancel and pause of the converter or downloader
        /// come first, then the burner states, then combinations of converter and downloader
        /// states. While the burner is preparing or writing, the result reads as a disc step only
        /// for the Burn action and as Converting otherwise.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                if ((Converter.State == OperationState.Canceled) || (Downloader.State == OperationState.Canceled))
                    return ProcessState.Canceled;

                if ((Converter.State == OperationState.Paused) || (Downloader.State == OperationState.Paused))
                    return ProcessState.Paused;

                if (Burner != null)
                {
                    if ((Burner.BurnState == OperationState.Paused) || (Burner.EraseState == OperationState.Paused))
                        return ProcessState.Paused;
                    else if (Burner.BurnState == OperationState.Failed)
                        return ProcessState.Failed;
                    else if (Burner.EraseState == OperationState.Failed)
                        return ProcessState.Failed;
                    else if (Burner.BurnState == OperationState.Completed)
                    {
                        if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                            return ProcessState.Burned;
                        else
                            return ProcessState.Completed;
                    }
                    else if (Burner.EraseState == OperationState.Completed)
                        return ProcessState.BurnedCopy;
                    else if (Burner.EraseState == OperationState.Finished && Burner.BurnState == OperationState.NotStarted && Converter.State == OperationState.Finished)
                        return ProcessState.WaitingForErasing;
                    else if (Burner.EraseState == OperationState.Converting)
                        return ProcessState.Erasing;
                    else if (Burner.BurnState == OperationState.Finished)
                        return ProcessState.Finalizing;
                    else if (Burner.BurnState == OperationState.Preparing)
                    {
                        if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                            return ProcessState.PreparingToBurn;
                        else
                            return ProcessState.Converting;
                    }
                    else if (Burner.BurnState == OperationState.Converting)
                    {
                        if (_BDSettings.BurnAction == BurnActionEnum.Burn)
                            return ProcessState.Burning;
                        else
                            return ProcessState.Converting;
                    }
                    else if ((Converter.State == OperationState.Finished) && (_BDSettings.BurnAction == BurnActionEnum.SaveFolder))
                        return ProcessState.Finalizing;
                    else if ((Converter.State == OperationState.Finished) && (Burner.BurnState == OperationState.NotStarted) && (_BDSettings.BurnAction == BurnActionEnum.Burn))
                        return ProcessState.Converting;
                }
                // A converter that is converting while the downloader is also converting is
                // reported as Downloading. A downloader that is converting while the converter is
                // not is reported as Preparing.
                if ((Converter.State == OperationState.Converting) && (Downloader.State != OperationState.Converting))
                    return ProcessState.Converting;
                else if ((Converter.State == OperationState.Converting) && (Downloader.State == OperationState.Converting))
                    return ProcessState.Downloading;
                else if ((Converter.State != OperationState.Converting) && (Downloader.State == OperationState.Converting))
                    return ProcessState.Preparing;
                else if (Converter.State == OperationState.Completed)
                    return ProcessState.Completed;
                else if (Downloader.State == OperationState.Completed)
                    return ProcessState.Downloaded;
                else if (Converter.State == OperationState.Failed)
                    return ProcessState.Failed;
                else if (Downloader.State == OperationState.Failed && Converter.State != OperationState.Converting)
                    return ProcessState.Failed;
                else if (Converter.State != OperationState.Converting)
                    return ProcessState.Failed;
                else return ProcessState.None;
            }
        }

        /// <summary>
        /// Uses the base class's video and audio formats, then passes them to CorrectVideoBitrate
        /// together with the preset, the duration, the base estimator, the CUDA option and the BD
        /// settings' maximum video bitrate.
        /// </summary>
        public override void FormatProperties(QualityInfo qInfo, Preset preset, TimeSpan duration, out FormatCodecVideo formatVideo, out FormatCodecAudio formatAudio)
        {
            base.FormatProperties(qInfo, preset, duration, out formatVideo, out formatAudio);
            OutputPropertiesCalcBase.CorrectVideoBitrate(preset, formatVideo, formatAudio, duration, base.Estimator, _options.UseCUDA, BDSettings.MaxVideoBitrate);
        }
    }
}
