/*
 * Runs one DVD job: download, conversion to a DVD image, then either burning to a drive, writing
 * an ISO file or leaving a VIDEO_TS folder. Burn resets state and builds the track-manager list:
 * download managers first, then one conversion manager, then, for real burns, a row for the drive.
 * It then picks the target, checks the disc and starts the downloader or converter. Converter
 * events update those managers, and a completed conversion hands the output to Burner to erase or
 * burn. Disc checks run a probe thread behind an optional modal waiting window and recurse on each
 * retry until a disc is accepted or the user cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Common;
using Common.Features;
using Common.Statistics;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Statistics;
using ConverterCommon.Tools.Mediator;
using DravotoBurner;
using Dravoto.CustomControls;
using Dravoto.Themes;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Converter;
using VideoConverter.Models.DownloadURL;
using VideoConverter.ViewModels.SettingsViewModels;
using VideoConverter.Views;
using DiscSettings = VideoConverter.Models.ConvertSettings.DiscSettings;

namespace VideoConverter.Models.Manager
{
	/// <summary>
	/// DVD variant of the burn manager; TrackManagers, Burner, Downloader and the shared dialog
	/// field come from the base class.
	/// </summary>
	public class DVDBurnManager : BurnManager
	{
		/// <summary>
		/// Receives Debug traces of disc sizing and Info traces of which output branch runs after
		/// conversion.
		/// </summary>
		private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The same settings object handed to the base class; disc checks write DVDSize into it and
		/// refresh its formats.
		/// </summary>
		private readonly DVDSettings _DVDSettings;

		public DVDSettings DVDSettings
		{
			get
			{
				return _DVDSettings;
			}
		}

		/// <summary>
		/// Read only in Burn, to name the drive row from DiscLayers[DiscLayerIndex] when the source
		/// disc is also the target, so it must be set before Burn runs in that case.
		/// </summary>
		public DVDPropertiesViewModel ConvertPropertiesViewModel { get; set; }

		/// <summary>
		/// Holds the same instance as BaseConverter, so base-class code and this class drive one
		/// converter.
		/// </summary>
		public DVDConverter Converter { get; set; }

		/// <summary>
		/// The downloader may be null and is passed to the base class unchanged.
		/// </summary>
		public DVDBurnManager(DVDSettings dvdSettings, IBusinessFeature videoBrandingFeature, LogoJoiner logoJoiner, Downloader downloader = null)
			: base(dvdSettings, downloader)
		{
			_DVDSettings = dvdSettings;

			// A single assignment chain keeps BaseConverter and Converter pointing at the same
			// object.
			BaseConverter = Converter = new DVDConverter(_DVDSettings, videoBrandingFeature, logoJoiner);

			// These overrides below turn converter events into track-manager state, percent and
			// burn steps.
			Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
			Converter.StateChanged += ConvertTrackStateChangedHandler;
			Converter.PercentChanged += ConvertTrackPercentChangedHandler;
		}

		/// <summary>
		/// Hooked to disc-arrival events while a prompt is open; a disc in the selected drive
		/// re-reads its properties and closes the pending prompt with Ok, which the checks treat as
		/// a retry.
		/// </summary>
		public override void DeviceArrival(string letter)
		{
			try
			{
				// The drive string is upper-cased but the letter is not, so a letter such as "E"
				// matches a drive of "e:\".
				if (_DVDSettings.CurrentDrive.ToUpper().StartsWith(letter) && _dravotoDialog != null)
				{
					// Any exception from this block is caught below and the arrival is ignored.
					Burner.CheckDiscProperties();
					_dravotoDialog.SetDialogResult(DravotoDialogResult.Ok);
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Asks Options for a temp folder of the given size and shows a message on failure; the
		/// caller cancels the job when false comes back.
		/// </summary>
		public override bool CreateTempFolder(long sizeInBytes)
		{
			if (Options.Instance.CreateTempFolder(sizeInBytes, false, DVDConverter.ContainsBadCharacters) == null)
			{
				// The size is shown in MB by integer division, for example 4,700,000,000 bytes
				// gives 4482.
				DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder,
									QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" +
									String.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Starts another copy of the finished image on the selected drive, acting on the last
		/// manager, which is the drive row.
		/// </summary>
		public override bool BurnCopy(CheckDiscResult discRes)
		{
			switch (discRes)
			{
				// Empty writes the last source's output at once; Erase only starts erasing. Every
				// other result returns false without touching the burner.
				case CheckDiscResult.Empty:
					Burner.Init(Burner.ProjectType, _DVDSettings.CurrentDrive);
					Burner.Burn(Converter.SourceQueue.Last().OutputPath, _DVDSettings.DiscName);
					TrackManagers.Last().State = ProcessState.Burning;

					// Extra copies get a number in their name: with one disc already burned, the
					// label is formatted with 2.
					if (BurnedDiscCount > 0)
					{
						TrackManagers.Last().Name = Burner.DiscProperties + " (" +
													String.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
					}

					TrackManagerStateChangedCall(TrackManagers.Count - 1);
					return true;

				case CheckDiscResult.Erase:
					Burner.Init(Burner.ProjectType, _DVDSettings.CurrentDrive);
					Burner.Erase();
					TrackManagers.Last().State = ProcessState.Erasing;

					if (BurnedDiscCount > 0)
					{
						TrackManagers.Last().Name = Burner.DiscProperties + " (" +
													String.Format(QuavaLia.WndLblCopyNum, BurnedDiscCount + 1) + ")";
					}

					TrackManagerStateChangedCall(TrackManagers.Count - 1);
					return true;
			}

			return false;
		}

		/// <summary>
		/// Resets counters and lists, fills the converter, prepares the burner target and checks
		/// the disc before starting downloads or conversion; false means the job was disposed.
		/// </summary>
		public override bool Burn()
		{
			Init();

			DownloadedFileCount = 0;
			DownloadsCount = 0;

			// Output names are filled before the track lists are rebuilt from Track.Tracks.
			FillOutputFileNames();

			BurnedDiscCount = 0;
			ErasedBeforeBurning = false;
			DiscIsInput = false;

			// The list is rebuilt in a fixed order: download managers, the conversion manager,
			// then the drive row; the percent handler depends on that order.
			TrackManagers.Clear();

			Converter.Init();
			Downloader.Init();

			List<URLTrackBase> trackList;
			// trackList receives the URL tracks to download; their managers go first in the list.
			var trackManagers = CreateDownloadTrackManagersList(out trackList);
			TrackManagers.AddRange(trackManagers);

			// Only local tracks reach the converter here; URL tracks go to the downloader through
			// trackList.
			for (int i = 0; i < Track.Tracks.Count; i++)
			{
				if (!(Track.Tracks[i] is URLTrackBase))
				{
					Converter.Tracks.Add(Track.Tracks[i]);
				}
			}

			var useIso = false;
			var path = "";
			var type = DravotoBurner.BurnProjectType.DVD;

			// Burn targets the drive and SaveISO a file path; SaveFolder leaves path empty.
			switch (_DVDSettings.BurnAction)
			{
				case BurnActionEnum.Burn:
					path = _DVDSettings.CurrentDrive;
					break;

				case BurnActionEnum.SaveISO:
					useIso = true;
					path = _DVDSettings.OutputPath;

					// Picks a free numbered name when overwriting is off: with "movie.iso" and
					// "movie (1).iso" present, the burner gets "movie (2).iso".
					if (!SettingsBase.RewriteExistenedFile && File.Exists(_DVDSettings.OutputPath))
					{
						var file = Path.GetFileNameWithoutExtension(_DVDSettings.OutputPath);

						int i = 1;
						while (File.Exists((Path.Combine(_DVDSettings.OutputDirectory, file + " (" + i + ").iso"))))
						{
							i++;
						}

						path = Path.Combine(_DVDSettings.OutputDirectory, file + " (" + i + ").iso");
					}
					break;
			}

			// The project type is always DVD here; useIso switches the burner to image output.
			Burner.Init(type, path, useIso);

			// The converter is prepared for every track, downloads included; on failure the job is
			// disposed.
			if (!PrepareConverterToConvert(Track.Tracks.Count))
			{
				Dispose();
				return false;
			}

			// Only ISO output is size-checked at this point, against the full estimated DVD size
			// in bytes.
			if (_DVDSettings.BurnAction == BurnActionEnum.SaveISO)
			{
				Int64 size = (long)_DVDSettings.TotalDVDSize();

				if (!Options.CheckFreeSpace(size, _DVDSettings.OutputDirectory))
				{
					DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace,
										QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" + String.Format(QuavaLia.MsgTextRequiredFreeSpace, size / 1024 / 1024));

					Dispose();
					return false;
				}
			}

			// The conversion manager uses the joined duration only when joining is on and more
			// than one track exists.
			var trackManager = new TrackManager();

			if (JoinSettings.Join && Track.Tracks.Count > 1)
			{
				trackManager.Duration = Estimator.JoinDuration;
			}
			else
			{
				trackManager.Duration = SizeEstimator.TotalDuration;
			}

			trackManager.Name = _DVDSettings.DiscName;
			// Links converter source 0 to this manager for TrackManagerIndexByIndexInConverter.
			trackManager.IndexInConverter = 0;


			TrackManagers.Add(trackManager);

			// Lets a disc inserted during the check close the insert prompt; only the Burn branch
			// unsubscribes here.
			MainView._MainView.DiscArrival += DeviceArrival;

			var discRes = CheckDiscResult.Cancel;

			switch (_DVDSettings.BurnAction)
			{
				case BurnActionEnum.Burn:
					{
						// May block on several dialogs and recurse until a disc is accepted or the
						// user cancels.
						discRes = CheckDiscCompilanceToConvertProperties();
						MainView._MainView.DiscArrival -= DeviceArrival;
						break;
					}
				case BurnActionEnum.SaveFolder:
					// Folder output is represented by the IFO file inside VIDEO_TS.
					trackManager.FileName = Path.Combine(_DVDSettings.OutputPath, @"VIDEO_TS\VIDEO_TS.IFO");
					discRes = CheckDiscResult.Empty;
					break;

				case BurnActionEnum.SaveISO:
					trackManager.FileName = _DVDSettings.OutputPath;
					discRes = CheckDiscResult.Empty;
					break;
			}

			// Cancel from any prompt disposes the job before anything is started.
			if (discRes == CheckDiscResult.Cancel)
			{
				Dispose();

				return false;
			}

			// Shows the target format, for example "720x576, 6000 Kbps, 16:9, 25 fps (PAL) — ... —
			// duration".
			trackManager.FormatProperties = DVDFormatProperties();

			if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
			{
				// The drive row comes last; its index of -1 in every stage keeps index lookups
				// from matching it.
				trackManager = new TrackManager();
				// When the source disc is the target, no blank disc has been read yet, so the
				// chosen layer label is shown instead of disc properties.
				trackManager.Name = DiscIsInput ? ConvertPropertiesViewModel.DiscLayers[ConvertPropertiesViewModel.DiscLayerIndex] : Burner.DiscProperties;
				trackManager.FormatProperties = _DVDSettings.Drives[_DVDSettings.DriveIndex];
				trackManager.IndexInUploader = -1;
				trackManager.IndexInConverter = -1;
				trackManager.IndexInDownloader = -1;


				TrackManagers.Add(trackManager);
			}

			// With nothing to download, conversion starts right away and the first manager is set
			// to Converting; otherwise this method does not start the converter.
			Downloader.Download(trackList);

			if (trackList.Count == 0)
			{
				TrackManagers[0].State = ProcessState.Converting;
				Converter.Convert();
			}

			return true;
		}

		/// <summary>
		/// Builds the display string; it returns empty without settings, and still appends the
		/// duration when video or audio formats are missing.
		/// </summary>
		private string DVDFormatProperties()
		{
			string res = "";

			if (_DVDSettings != null)
			{
				if (_DVDSettings.VideoFormat != null)
				{
					res += _DVDSettings.VideoFormat.Width + "x" + _DVDSettings.VideoFormat.Height;
					// Bitrate is divided by 1000, so 6000000 shows as "6000 Kbps".
					res += ", " + _DVDSettings.VideoFormat.Bitrate / 1000 + " Kbps, ";
					res += _DVDSettings.IsWideScreen ? "16:9, " : "4:3, ";
					// Frame rate text follows the global PAL option, not the settings object.
					res += Options.Instance.IsPAL ? "25 fps (PAL)" + " — " : "29.97 fps (NTSC)" + " — ";
				}

				if (_DVDSettings.AudioFormat != null)
				{
					res += Presets.AudioCodecToString(_DVDSettings.AudioFormat.CodecBSTR) + ", " +
						   _DVDSettings.AudioFormat.Bitrate / 1000 + " Kbps, " +
						   ChannelsToStringConverter.Convert(_DVDSettings.AudioFormat.Channels) + " — ";
				}

				res += TimeSpanToStringConverter.Convert(Estimator.JoinDuration, false);
			}

			return res;
		}

		/// <summary>
		/// Decides whether the inserted disc can hold the project and, as a side effect, sets
		/// _finalizePercent from the project size.
		/// </summary>
		public override bool CheckDiscLayer()
		{
			bool res;

			// A disc of the same size class as the project is always accepted.
			if (_DVDSettings.DVDSize == Burner.DiscSize)
			{
				res = true;
			}
			else
			{
				switch (Burner.DiscSize)
				{
					// A dual-layer disc accepts a project of any size.
					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDDoubleLayer:
						res = true;
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDStandard:
						// A standard disc accepts a mini project outright; a larger project passes
						// only if the quality is Lowest for both the disc and the project size.
						if (_DVDSettings.DVDSize == VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDMini)
						{
							res = true;
						}
						else
						{
							res = DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, Burner.DiscSize) == VideoConverter.Models.ConvertSettings.DiscSettings.DiscQualities.Lowest &&
								  DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, _DVDSettings.DVDSize) == VideoConverter.Models.ConvertSettings.DiscSettings.DiscQualities.Lowest;
						}
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDMini:
						{
							// A mini disc accepts a larger project only under the same
							// Lowest-quality rule.
							res = DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, Burner.DiscSize) == VideoConverter.Models.ConvertSettings.DiscSettings.DiscQualities.Lowest &&
								  DVDSettings.CalculateDVDQuality(Estimator.JoinDuration, _DVDSettings.DVDSize) == VideoConverter.Models.ConvertSettings.DiscSettings.DiscQualities.Lowest;
							break;
						}

					default:
						res = false;
						break;
				}
			}

			// Capacity is taken from the project's size class, not the inserted disc; an unmatched
			// size leaves it 0 and keeps the previous percent.
			double dvdSize = 0;

			var totalSize = _DVDSettings.TotalDVDSize();

			switch (_DVDSettings.DVDSize)
			{
				case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDMini:
					dvdSize = DVDSettings.MiniDVDSize;
					break;

				case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDStandard:
					dvdSize = DVDSettings.StandardDVDSize;
					break;

				case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDDoubleLayer:
					dvdSize = DVDSettings.DoubleLayerDVDSize;
					break;
			}

			if (dvdSize > 0)
			{
				// Share of the disc left empty, clamped to 0..100: a 2e9-byte total on a 4e9-byte
				// disc gives 50, and a total larger than the disc gives 0.
				_finalizePercent = Math.Max(0.0, Math.Min(100.0, 100 * (1 - totalSize / dvdSize)));
			}

			_logger.Debug("TotalSize = " + totalSize);
			_logger.Debug("FinalizePercent = " + _finalizePercent);

			return res;
		}

		/// <summary>
		/// Compares the estimated total against the inserted disc's capacity; an unlisted size
		/// class returns true.
		/// </summary>
		public override bool CheckDiscSize()
		{
			switch (Burner.DiscSize)
			{
				case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDMini:
					return DVDSettings.MiniDVDSize >= _DVDSettings.TotalDVDSize();

				case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDDoubleLayer:
					return DVDSettings.DoubleLayerDVDSize >= _DVDSettings.TotalDVDSize();

				case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDStandard:
					return DVDSettings.StandardDVDSize >= _DVDSettings.TotalDVDSize();
			}

			return true;
		}

		/// <summary>
		/// Reports whether any source lives on the target drive, by a prefix test against the
		/// drive's first letter.
		/// </summary>
		public override bool CheckIfDiscIsInput()
		{
			// A drive of "d:\" gives "D", so a video at "D:\movie.mkv" makes the method return
			// true.
			var letter = _DVDSettings.CurrentDrive.Substring(0, 1).ToUpper();

			_logger.Debug("drive letter: " + letter);

			// Returns at the first match; an empty track list gives false.
			foreach (var item in Track.Tracks)
			{
				if (item is DVDTitleTrack)
				{
					if ((item as DVDTitleTrack).DVDFolder.ToUpper().StartsWith(letter))
					{
						return true;
					}

					continue;
				}

				if (item is VideoTrack)
				{
					if ((item as VideoTrack).FileName.ToUpper().StartsWith(letter))
					{
						return true;
					}

					continue;
				}

				if (item is AudioTrack)
				{
					if ((item as AudioTrack).FileName.ToUpper().StartsWith(letter))
					{
						return true;
					}

					continue;
				}

				// Slideshows count only through their audio file; a null or blank name is skipped.
				if (item is SlideShowTrack)
				{
					if (!String.IsNullOrWhiteSpace((item as SlideShowTrack).AudioFileName))
					{
						if ((item as SlideShowTrack).AudioFileName.StartsWith(letter))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the disc before conversion; returns Empty to burn, Erase to erase first, or
		/// Cancel to stop. Each retry recurses and repeats the whole probe.
		/// </summary>
		public override CheckDiscResult CheckDiscCompilanceToConvertProperties()
		{
			var mediaType = "DVD";
			var discTypeString = "DVD-R/RW";

			// A project too long for its size cannot be written: a message names the maximum
			// hours, and the job is cancelled whatever button is pressed.
			if (_DVDSettings.DiscQuality == VideoConverter.Models.ConvertSettings.DiscSettings.DiscQualities.CanNotWrite)
			{
				switch (_DVDSettings.DVDSize)
				{
					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDMini:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthMiniInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDStandard:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthStandardInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDDoubleLayer:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.BDStandard:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.BDDoubleLayer:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;
				}

				return CheckDiscResult.Cancel;
			}

			// Stored in DiscIsInput and read after conversion, when a writable disc is requested.
			DiscIsInput = CheckIfDiscIsInput();

			// When a source sits on the target drive, no blank disc is required yet; the tray is
			// locked and conversion goes ahead.
			if (DiscIsInput)
			{
				Burner.LockMedium(true);

				return CheckDiscResult.Empty;
			}

			// Both flags are reset before the probe thread starts, so values from an earlier check
			// cannot leak in.
			_tracksOpened = false;
			_analogWaitingOpened = false;

			var compliantChecker = new System.Threading.Thread(CheckDiscPropertiesInSeparateThread);
			// The probe thread gets the caller's UI culture so any text it produces matches the
			// interface.
			compliantChecker.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			compliantChecker.Start();

			// Polls up to 7 times at 100 ms, about 0.7 s, so a fast probe finishes without a
			// waiting window.
			for (int i = 0; !_tracksOpened && i < 7; i++)
			{
				System.Threading.Thread.Sleep(100);
			}

			// The mutex orders the open-window decision against the probe thread; this thread
			// releases it here only when no window is opened.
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
				// The waiting window is owned by the active window, or the main window if none is
				// active.
				Window owner = Application.Current.MainWindow;
				foreach (Window window in Application.Current.Windows)
				{
					if (window.IsActive)
					{
						owner = window;
						break;
					}
				}
				_analogWaiting.Owner = owner;
				_analogWaiting.Loaded += BurnManager.AnalogWaitingDiscPropertiesLoaded;
				_analogWaiting.Closing += ProcessManagerBase.AnalogWaitingClosing;
				_analogWaitingOpened = true;
				// Blocks this thread modally until the waiting window closes.
				_analogWaiting.ShowDialog();
			}
			else
			{
				OpeningMutex.ReleaseMutex();
			}

			// Waits for the probe to finish before any Burner disc state is read.
			compliantChecker.Join();

			ErasedBeforeBurning = false;

			// With no readable disc the user is asked to insert one; Cancel ends, while Retry or
			// an arrival closing the prompt with Ok runs the check again.
			if (Burner.CurrentDiscType == DiscType.Unknown || Burner.CurrentDiscState == DiscState.Unknown)
			{
				// A prompt still open from an earlier round is closed with Cancel before a new one
				// replaces it.
				if (_dravotoDialog != null)
				{
					_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
				}
				_dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleDriveIsEmpty,
													String.Format(QuavaLia.MsgTextInsertWritableDVD, mediaType), DravotoDialogButton.CancelRetry);
				if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
					return CheckDiscResult.Cancel;

				return CheckDiscCompilanceToConvertProperties();
			}

			if (Burner.CurrentDiscType != DiscType.DVD)
			{
				if (_dravotoDialog != null)
				{
					_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
				}
				_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNotDVD, discTypeString),
													String.Format(QuavaLia.MsgTextInsertWritableDVD, mediaType), DravotoDialogButton.CancelRetry);
				if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
					return CheckDiscResult.Cancel;

				return CheckDiscCompilanceToConvertProperties();
			}
			switch (Burner.CurrentDiscState)
			{
				// A blank disc that passes CheckDiscLayer sets the project's size class to the
				// disc's and rebuilds the formats to match.
				case DiscState.Empty:
					{
						if (CheckDiscLayer())
						{
							_DVDSettings.DVDSize = Burner.DiscSize;
							_DVDSettings.UpdateDiscFormats();

							Burner.LockMedium(true);

							if (_dravotoDialog != null)
							{
								_dravotoDialog.SetDialogResult(DravotoDialogResult.Ok);
							}

							return CheckDiscResult.Empty;
						}

						if (_dravotoDialog != null)
						{
							_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
						}
						_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, mediaType),
															 String.Format(QuavaLia.MsgTextWrongDVDMediaType, mediaType),
															 DravotoDialogButton.CancelRetry);

						// Cancel or Close stops, Erase is treated as a usable blank disc, and any
						// other result rechecks.
						var res = _dravotoDialog.ShowDravotoDialog();

						switch (res)
						{
							case DravotoDialogResult.Cancel:
							case DravotoDialogResult.Close:
								return CheckDiscResult.Cancel;

							case DravotoDialogResult.Erase:
								return CheckDiscResult.Empty;

							default:
								return CheckDiscCompilanceToConvertProperties();
						}
					}
				// A full write-once disc cannot be used; the user may only cancel or insert
				// another.
				case DiscState.FullR:
					if (_dravotoDialog != null)
					{
						_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
					}
					_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNonRewritable, mediaType),
														 QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" +
														 String.Format(QuavaLia.MsgTextInsertWritableDVD, mediaType),
														 DravotoDialogButton.CancelRetry);
					if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
						return CheckDiscResult.Cancel;

					return CheckDiscCompilanceToConvertProperties();

				// A rewritable disc with data is erased only after a warning confirmation;
				// declining unlocks the tray and cancels.
				case DiscState.FullRW:
					{
						if (CheckDiscLayer())
						{
							Burner.LockMedium(true);

							// The confirmation is owned by the last window in the application's
							// window list.
							DravotoDialogResult confirmRes = DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1],
																			QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.OkCancel, DravotoDialogIcon.Warning);
							if (confirmRes == DravotoDialogResult.Ok)
							{
								_DVDSettings.DVDSize = Burner.DiscSize;
								_DVDSettings.UpdateDiscFormats();

								if (_dravotoDialog != null)
								{
									_dravotoDialog.SetDialogResult(DravotoDialogResult.Ok);
								}

								// The caller reads this flag to erase before burning.
								ErasedBeforeBurning = true;
								return CheckDiscResult.Erase;
							}

							Burner.LockMedium(false);

							return CheckDiscResult.Cancel;
						}
						if (_dravotoDialog != null)
						{
							_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
						}
						_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, mediaType),
															 String.Format(QuavaLia.MsgTextWrongDVDMediaType, mediaType),
															 DravotoDialogButton.CancelRetry);

						var res = _dravotoDialog.ShowDravotoDialog();

						switch (res)
						{
							case DravotoDialogResult.Cancel:
							case DravotoDialogResult.Close:
								return CheckDiscResult.Cancel;

							case DravotoDialogResult.Erase:
								ErasedBeforeBurning = true;
								return CheckDiscResult.Erase;

							default:
								return CheckDiscCompilanceToConvertProperties();
						}
					}
				// An unformatted disc is formatted after an Ok confirmation, then checked again
				// from the start.
				case DiscState.NeedFormat:
					if (_dravotoDialog != null)
					{
						_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
					}
					Burner.LockMedium(true);

					_dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleFormatDisc,
														 String.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.OkCancel);
					if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
					{
						Burner.LockMedium(false);
						return CheckDiscResult.Cancel;
					}

					FormatDiscResult formatDisc = DravotoBurner.FormatDiscResult.Cancel;

					// Windows other than the main view are disabled while formatting runs, and
					// re-enabled after it returns.
					foreach (Window window in Application.Current.Windows)
					{
						if (window != MainView._MainView)
							window.IsEnabled = false;
					}

					formatDisc = Burner.FormatDisc();

					foreach (Window window in Application.Current.Windows)
					{
						if (window != MainView._MainView)
							window.IsEnabled = true;
					}

					Burner.LockMedium(false);

					// Only a successful format leads to a recheck; errors and cancellation stop
					// the job.
					switch (formatDisc)
					{
						case DravotoBurner.FormatDiscResult.OK:
							return CheckDiscCompilanceToConvertProperties();

						case DravotoBurner.FormatDiscResult.Error:
						case DravotoBurner.FormatDiscResult.Cancel:
							return CheckDiscResult.Cancel;
					}

					return CheckDiscResult.Cancel;

				default:
					return CheckDiscResult.Cancel;
			}
		}

		/// <summary>
		/// Checks the writable disc asked for after a conversion whose source was on the target
		/// drive; the caller turns Empty or Erase into ErasedBeforeBurning.
		/// </summary>
		public override CheckDiscResult CheckDiscCompilanceToConvertedDVDBD()
		{
			var mediaType = "DVD";
			var discTypeString = "DVD-R/RW";

			// The same too-long rule as before conversion applies.
			if (_DVDSettings.DiscQuality == VideoConverter.Models.ConvertSettings.DiscSettings.DiscQualities.CanNotWrite)
			{
				switch (_DVDSettings.DVDSize)
				{
					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDMini:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthMiniInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDStandard:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthStandardInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.DVDDoubleLayer:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.BDStandard:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;

					case VideoConverter.Models.ConvertSettings.DiscSettings.DiscSizes.BDDoubleLayer:
						DravotoDialog.Show(MainView._MainView, MiroVia.MsgTitleTooLongMovie,
											String.Format(QuavaLia.MsgTextTooLongMovie, VideoConverter.Models.ConvertSettings.DVDSettings.DVDMaxLengthDoubleLayerInHours), DravotoDialogButton.CancelRetry, DravotoDialogIcon.None);
						break;
				}

				return CheckDiscResult.Cancel;
			}

			// Runs the same probe, waiting window and mutex sequence as the pre-conversion check.
			_tracksOpened = false;
			_analogWaitingOpened = false;

			var compliantChecker = new System.Threading.Thread(CheckDiscPropertiesInSeparateThread);
			compliantChecker.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			compliantChecker.Start();
			for (int i = 0; !_tracksOpened && i < 7; i++)
			{
				System.Threading.Thread.Sleep(100);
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
				foreach (Window window in Application.Current.Windows)
				{
					if (window.IsActive)
					{
						owner = window;
						break;
					}
				}
				_analogWaiting.Owner = owner;
				_analogWaiting.Loaded += BurnManager.AnalogWaitingDiscPropertiesLoaded;
				_analogWaiting.Closing += ProcessManagerBase.AnalogWaitingClosing;
				_analogWaitingOpened = true;
				_analogWaiting.ShowDialog();
			}
			else
			{
				OpeningMutex.ReleaseMutex();
			}

			compliantChecker.Join();

			ErasedBeforeBurning = false;

			// Each retry recurses into this method, not the pre-conversion check.
			if (Burner.CurrentDiscType == DiscType.Unknown || Burner.CurrentDiscState == DiscState.Unknown)
			{
				if (_dravotoDialog != null)
				{
					_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
				}
				_dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleDriveIsEmpty,
															 String.Format(QuavaLia.MsgTextInsertWritableDVD, mediaType), DravotoDialogButton.CancelRetry);

				if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
					return CheckDiscResult.Cancel;

				return CheckDiscCompilanceToConvertedDVDBD();
			}

			if (Burner.CurrentDiscType != DiscType.DVD)
			{
				if (_dravotoDialog != null)
				{
					_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
				}
				_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNotDVD, discTypeString),
													 String.Format(QuavaLia.MsgTextInsertWritableDVD, mediaType), DravotoDialogButton.CancelRetry);

				if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
					return CheckDiscResult.Cancel;

				return CheckDiscCompilanceToConvertedDVDBD();
			}
			switch (Burner.CurrentDiscState)
			{
				case DiscState.Empty:
					{
						// A blank disc is accepted by capacity alone, and the project's size class
						// is left unchanged because the image already exists.
						if (CheckDiscSize())
						{
							Burner.LockMedium(true);
							
							if (_dravotoDialog != null)
							{
								_dravotoDialog.SetDialogResult(DravotoDialogResult.Ok);
							}
							
							return CheckDiscResult.Empty;
						}
						if (_dravotoDialog != null)
						{
							_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
						}
						_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, mediaType),
																		 String.Format(QuavaLia.MsgTextWrongDVDMediaType, mediaType),
																		 DravotoDialogButton.CancelRetry);

						var res = _dravotoDialog.ShowDravotoDialog();

						switch (res)
						{
							case DravotoDialogResult.Cancel:
							case DravotoDialogResult.Close:
								return CheckDiscResult.Cancel;

							// An Erase reply counts as a usable blank disc, as in the
							// pre-conversion check.
							case DravotoDialogResult.Erase:
								return CheckDiscResult.Empty;

							default:
								return CheckDiscCompilanceToConvertedDVDBD();
						}
					}
				case DiscState.FullR:
					if (_dravotoDialog != null)
					{
						_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
					}
					_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleDiscIsNonRewritable, mediaType),
																 QuavaLia.MsgTextDiscIsNotEmptyNotRewritable + "\n" +
																 String.Format(QuavaLia.MsgTextInsertWritableDVD, mediaType),
																 DravotoDialogButton.CancelRetry);
					if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
						return CheckDiscResult.Cancel;

					return CheckDiscCompilanceToConvertedDVDBD();

				case DiscState.FullRW:
					{
						// A rewritable disc with data still goes through CheckDiscLayer; Erase is
						// returned without setting the flag, which the caller sets.
						if (CheckDiscLayer())
						{
							Burner.LockMedium(true);

							DravotoDialogResult confirmRes = DravotoDialog.Show(Application.Current.Windows[Application.Current.Windows.Count - 1],
																			QuavaLia.MsgTitleDiscIsNotEmpty, QuavaLia.MsgTextDiscIsNotEmptyErase, DravotoDialogButton.OkCancel, DravotoDialogIcon.Warning);
							if (confirmRes == DravotoDialogResult.Ok)
							{
								if (_dravotoDialog != null)
								{
									_dravotoDialog.SetDialogResult(DravotoDialogResult.Ok);
								}
								return CheckDiscResult.Erase;
							}

							Burner.LockMedium(false);
							return CheckDiscResult.Cancel;
						}
						if (_dravotoDialog != null)
						{
							_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
						}
						_dravotoDialog = new DravotoDialog(MainView._MainView, String.Format(QuavaLia.MsgTitleWrongDVDMediaType, mediaType),
																	 String.Format(QuavaLia.MsgTextWrongDVDMediaType, mediaType),
																	 DravotoDialogButton.CancelRetry);

						var res = _dravotoDialog.ShowDravotoDialog();

						// This prompt has no Erase branch: only Cancel and Close stop, and
						// everything else rechecks.
						switch (res)
						{
							case DravotoDialogResult.Cancel:
							case DravotoDialogResult.Close:
								return CheckDiscResult.Cancel;

							default:
								return CheckDiscCompilanceToConvertedDVDBD();
						}
					}
				// Formatting follows the same confirm, disable-windows and recheck sequence as the
				// pre-conversion check.
				case DiscState.NeedFormat:
					if (_dravotoDialog != null)
					{
						_dravotoDialog.SetDialogResult(DravotoDialogResult.Cancel);
					}
					Burner.LockMedium(true);

					_dravotoDialog = new DravotoDialog(MainView._MainView, QuavaLia.MsgTitleFormatDisc,
														 String.Format(QuavaLia.MsgTextFormatDisc, QuavaLia.OK), DravotoDialogButton.OkCancel);
					if (_dravotoDialog.ShowDravotoDialog() == DravotoDialogResult.Cancel)
					{
						Burner.LockMedium(false);
						return CheckDiscResult.Cancel;
					}

					FormatDiscResult formatDisc = DravotoBurner.FormatDiscResult.Cancel;

					foreach (Window window in Application.Current.Windows)
					{
						if (window != MainView._MainView)
							window.IsEnabled = false;
					}

					formatDisc = Burner.FormatDisc();

					foreach (Window window in Application.Current.Windows)
					{
						if (window != MainView._MainView)
							window.IsEnabled = true;
					}

					Burner.LockMedium(false);

					switch (formatDisc)
					{
						case DravotoBurner.FormatDiscResult.OK:
							return CheckDiscCompilanceToConvertedDVDBD();

						case DravotoBurner.FormatDiscResult.Error:
						case DravotoBurner.FormatDiscResult.Cancel:
							return CheckDiscResult.Cancel;
					}

					return CheckDiscResult.Cancel;

				default:
					return CheckDiscResult.Cancel;
			}
		}

		/// <summary>
		/// Maps the burner's final state onto the last manager, the drive row for Burn or the
		/// conversion row otherwise, and notifies listeners.
		/// </summary>
		public override void BurnFinishedHandler()
		{
			_logger.Debug("BurnFinishedHandler");

			switch (Burner.BurnState)
			{
				case OperationState.CompletedWithError:
					TrackManagers.Last().State = ProcessState.CompletedWithErrorBurn;
					break;

				case OperationState.Completed:
					// Only a real burn reports BurnCompleted; ISO output reports plain Completed.
					if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
					{
						TrackManagers.Last().State = ProcessState.BurnCompleted;
					}
					else
					{
						TrackManagers.Last().State = ProcessState.Completed;
					}

					break;

				case OperationState.Cancelled:
					TrackManagers.Last().State = ProcessState.Cancelled;
					break;

				default:
					TrackManagers.Last().State = ProcessState.None;
					break;
			}

			TrackManagerStateChangedCall(TrackManagers.Count - 1);
		}

		/// <summary>
		/// Sends conversion statistics built from the first converter track and the finished queue
		/// entry.
		/// </summary>
		public void UpdateConvertationStatistics(int sourceIndex)
		{
			new FvcStatisticsCollectorBuilder().
					WithStatisticsSender(StatisticsSenders.Instance.Conversion).
					UpdateConversionInfo(Converter.Tracks[0], Converter.SourceQueue[sourceIndex], Options.Instance).
					GetCollector().
					SendMessage();
		}

		/// <summary>
		/// Runs on each finished conversion: refreshes the row, sends statistics, then finishes the
		/// job or moves on to writing the image.
		/// </summary>
		public override void ConvertTrackManageFinishedHandler(int sourceIndex)
		{
			// The state handler runs first, so error, cancel and abort states are already on the
			// row before the branches below.
			ConvertTrackStateChangedHandler(sourceIndex);

			var index = TrackManagerIndexByIndexInConverter(sourceIndex);
			UpdateConvertationStatistics(sourceIndex);

			switch (Converter.SourceQueue[sourceIndex].State)
			{
				case OperationState.CompletedWithError:
					// A failed conversion ends here; no burn step follows.
					MoveFinishedTrack(index);
					break;

				case OperationState.Completed:
					_logger.Debug("Burning BD/DVD state");

					switch (_DVDSettings.BurnAction)
					{
						// Folder output is complete once conversion completes, so the method
						// returns before any burner step.
						case BurnActionEnum.SaveFolder:
							_logger.Info("Save to folder");
							TrackManagers[index].State = ProcessState.Completed;
							TrackManagerStateChangedCall(index);
							return;

						case BurnActionEnum.Burn:
							_logger.Info("Burn disc");
							TrackManagers[index].State = ProcessState.WaitingToBurn;
							TrackManagerStateChangedCall(index);
							break;

						case BurnActionEnum.SaveISO:
							_logger.Info("Save to iso");

							// An existing ISO is deleted when overwriting is on; if deletion
							// throws, overwriting is turned off globally and a numbered name is
							// used.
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
									// Finds the first free number, for example "movie (1).iso"
									// when only "movie.iso" exists, and re-initialises the burner
									// to that path.
									int i = 1;
									while (File.Exists(Path.Combine(_DVDSettings.OutputDirectory,
												   Path.GetFileNameWithoutExtension(_DVDSettings.OutputFileName) + " (" + i + ").iso")))
									{
										i++;
									}

									TrackManagers[index].FileName = Path.Combine(_DVDSettings.OutputDirectory,
											Path.GetFileNameWithoutExtension(_DVDSettings.OutputFileName) + " (" + i + ").iso");
									Burner.Init(Burner.ProjectType, TrackManagers[index].FileName, true);
								}
							}

							break;
					}

					// Source and target are the same drive. The tray is unlocked and ejected, the
					// user is asked for a writable disc, and arrival events resolve that prompt.
					// Cancelling or closing the prompt, or a failed check, cancels the job.
					if (DiscIsInput)
					{
						_logger.Info("Disc is input");

						if (_dravotoDialog != null)
						{
							_dravotoDialog.SetDialogResult(DravotoDialogResult.Burn);
						}
						// The prompt stays open until the user answers or DeviceArrival closes it
						// with Ok once a disc appears in the drive.
						_dravotoDialog = new DravotoDialog(QuavaLia.MsgTitleConversionIsComplete,
															String.Format(QuavaLia.MsgTextInsertWritableDVD, "DVD"), DravotoDialogButton.CancelRetry);
						MainView._MainView.DiscArrival += DeviceArrival;
						Burner.LockMedium(false);
						Burner.FoxBurner.EjectDevice();
						DravotoDialogResult promptRes = _dravotoDialog.ShowDravotoDialog();
						if (promptRes != DravotoDialogResult.Cancel && promptRes != DravotoDialogResult.Close)
						{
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

						// After the swap the drive row is renamed from the layer label to the
						// inserted disc's properties.
						TrackManagers.Last().Name = Burner.DiscProperties;
					}

					// When erasing comes first, only the erase is started here; this method does
					// not burn in that case.
					if (ErasedBeforeBurning)
					{
						Burner.Erase();
						TrackManagers.Last().State = ProcessState.Erasing;
					}
					else
					{
						// ISO output also goes through Burner.Burn, but only a real burn marks the
						// drive row as Burning.
						Burner.Burn(Converter.SourceQueue[sourceIndex].OutputPath, _DVDSettings.DiscName);

						if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
						{
							TrackManagers.Last().State = ProcessState.Burning;
						}
					}

					TrackManagerStateChangedCall(TrackManagers.Count - 1);
					break;
			}
		}

		/// <summary>
		/// Converter progress goes to the conversion row, which comes before the drive row for Burn
		/// and is the last row otherwise.
		/// </summary>
		public override void ConvertTrackPercentChangedHandler(int sourceIndex)
		{
			int index;

			if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
			{
				index = TrackManagers.Count - 2;
			}
			else
			{
				index = TrackManagers.Count - 1;
			}

			if (_DVDSettings.BurnAction == BurnActionEnum.SaveISO)
			{
				// For ISO output, conversion fills only the first half of the bar: a progress of
				// 60 shows 30.
				TrackManagers[index].Percent = Converter.Progress / 2.0;
			}
			else
			{
				TrackManagers[index].Percent = Converter.Progress;
			}
			TrackManagerPercentChangedCall(index);
		}

		/// <summary>
		/// Copies one source's state onto its manager; Completed is not mapped here and is left to
		/// the finish handler.
		/// </summary>
		public override void ConvertTrackStateChangedHandler(int sourceIndex)
		{
			var index = TrackManagerIndexByIndexInConverter(sourceIndex);

			TrackManagers[index].FormatProperties = DVDFormatProperties();

			// ISO rows skip the per-source percent so the halved value from the percent handler is
			// kept.
			if (_DVDSettings.BurnAction != BurnActionEnum.SaveISO)
			{
				TrackManagers[index].Percent = Converter.SourceQueue[sourceIndex].Percent;
			}

			switch (Converter.SourceQueue[sourceIndex].State)
			{
				case OperationState.Processing:
					TrackManagers[index].State = ProcessState.Converting;
					break;

				case OperationState.CompletedWithError:
					TrackManagers[index].State = ProcessState.CompletedWithError;
					break;

				case OperationState.Cancelled:
					TrackManagers[index].State = ProcessState.Cancelled;
					break;

				case OperationState.Aborted:
					TrackManagers[index].State = ProcessState.Aborted;
					break;
			}

			TrackManagerStateChangedCall(index);
		}

		/// <summary>
		/// Called once download sizes are known; reserves temp and output space, then places each
		/// download in the temp folder.
		/// </summary>
		public override void DownloaderDetectionFinished(object sizeInBytesObj)
		{
			// The argument must be a boxed long holding the total download size in bytes.
			var sizeInBytes = (long)sizeInBytesObj;

			_logger.Info("DownloaderDetectionFinished");

			var sizeBurn = sizeInBytes;
			var sizeFolder = 0L;

			switch (_DVDSettings.BurnAction)
			{
				case BurnActionEnum.Burn:
					// Burn and ISO need twice the DVD size in temp on top of the downloads; folder
					// output needs it once, and folder or ISO output also need the DVD size in the
					// output folder. For example, 1 GB of downloads and a 4 GB DVD saved as ISO
					// need 9 GB in temp and 4 GB in the output folder.
					sizeBurn += (long)(_DVDSettings.TotalDVDSize() * 2);
					break;

				case BurnActionEnum.SaveFolder:
					sizeBurn += (long)_DVDSettings.TotalDVDSize();
					sizeFolder += (long)_DVDSettings.TotalDVDSize();
					break;

				case BurnActionEnum.SaveISO:
					sizeBurn += (long)(_DVDSettings.TotalDVDSize() * 2);
					sizeFolder += (long)_DVDSettings.TotalDVDSize();
					break;
			}

			if (sizeFolder > 0 &&
				!Options.CheckFreeSpace(sizeFolder, _DVDSettings.OutputDirectory))
			{
				DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace,
									QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" +
									String.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeFolder / 1024 / 1024));

				Cancel();

				// After cancelling, listeners are told to unsubscribe from this detection event.
				Mediator.Instance.NotifyColleagues(ViewModelMessage.NunsubscribeFromDownloaderDetectionFinished);

				return;
			}

			if (CreateTempFolder(sizeBurn))
			{
				// Downloader.Tracks and DownloadSourceQueue are indexed in parallel; failed
				// detections keep their previous file name.
				for (int i = 0; i < Downloader.Tracks.Count; i++)
				{
					if (Downloader.DownloadSourceQueue[i].State != OperationState.CompletedWithError)
					{
						var name = Path.GetFileNameWithoutExtension(Downloader.Tracks[i].OutputFileName) + @"." +
								   Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
						// When the current format is MP3 and audio extraction is requested, the
						// extracted-audio extension replaces the download's extension.
						if (ConverterCommon.Models.ConvertSettings.SettingsBase.CurrentFormat == "MP3" && Downloader.DownloadSourceQueue[i].TryExtractAudio)
						{
							name = Path.ChangeExtension(name, Downloader.DownloadSourceQueue[i].QualityInfo.ExtractAudioExtension);
						}

						// The name is cleaned in place before being combined with the temp folder.
						ConverterBase.ContainsUnwantedSymbols(ref name);

						Downloader.Tracks[i].FileName = Path.Combine(Options.Instance.TempFolder, name);
					}
				}
			}
			else
			{
				Cancel();

				Mediator.Instance.NotifyColleagues(ViewModelMessage.NunsubscribeFromDownloaderDetectionFinished);
			}
		}

		/// <summary>
		/// Combines the states of the three stages into one process state; earlier checks win, so
		/// abort and error beat everything else.
		/// </summary>
		public override ProcessState State
		{
			get
			{
				if (Converter.State == OperationState.Aborted || Downloader.State == OperationState.Aborted)
				{
					return ProcessState.Aborted;
				}

				if (Converter.State == OperationState.Error || Downloader.State == OperationState.Error)
				{
					return ProcessState.Error;
				}

				// Burner states are checked only when a burner exists, and are checked before the
				// converter and downloader combinations.
				if (Burner != null)
				{
					if (Burner.BurnState == OperationState.Error || Burner.EraseState == OperationState.Error)
					{
						return ProcessState.Error;
					}

					if (Burner.BurnState == OperationState.Cancelled)
					{
						return ProcessState.Cancelled;
					}

					if (Burner.EraseState == OperationState.Cancelled)
					{
						return ProcessState.Cancelled;
					}

					if (Burner.BurnState == OperationState.CompletedWithError)
					{
						if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
						{
							return ProcessState.CompletedWithErrorBurn;
						}

						return ProcessState.CompletedWithError;
					}

					if (Burner.EraseState == OperationState.CompletedWithError)
					{
						return ProcessState.CompletedWithErrorErase;
					}

					// An erase that has finished, with no burn started yet after a completed
					// conversion, reports Erased.
					if (Burner.EraseState == OperationState.Completed &&
						Burner.BurnState == OperationState.None &&
						Converter.State == OperationState.Completed)
					{
						return ProcessState.Erased;
					}

					if (Burner.EraseState == OperationState.Processing)
					{
						return ProcessState.Erasing;
					}

					if (Burner.BurnState == OperationState.Completed)
					{
						return ProcessState.BurnCompleted;
					}

					// For ISO output, finalising and writing the image are shown as Converting, in
					// line with the halved progress bar.
					if (Burner.BurnState == OperationState.Finalizing)
					{
						if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
						{
							return ProcessState.Finalizing;
						}

						return ProcessState.Converting;
					}

					if (Burner.BurnState == OperationState.Processing)
					{
						if (_DVDSettings.BurnAction == BurnActionEnum.Burn)
						{
							return ProcessState.Burning;
						}

						return ProcessState.Converting;
					}

					// Folder output reports BurnCompleted as soon as conversion completes.
					if (Converter.State == OperationState.Completed && _DVDSettings.BurnAction == BurnActionEnum.SaveFolder)
					{
						return ProcessState.BurnCompleted;
					}

					// A completed conversion waiting for its burn to start still reports
					// Converting.
					if (Converter.State == OperationState.Completed &&
						_DVDSettings.BurnAction == BurnActionEnum.Burn &&
						Burner.BurnState == OperationState.None)
					{
						return ProcessState.Converting;
					}
				}

				if (Converter.State == OperationState.Processing && Downloader.State != OperationState.Processing)
				{
					return ProcessState.Converting;
				}

				// When both stages run, downloading takes priority in the reported state.
				if (Converter.State == OperationState.Processing && Downloader.State == OperationState.Processing)
				{
					return ProcessState.Downloading;
				}

				if (Converter.State != OperationState.Processing && Downloader.State == OperationState.Processing)
				{
					return ProcessState.WaitingToConvert;
				}

				if (Converter.State == OperationState.CompletedWithError)
				{
					return ProcessState.CompletedWithError;
				}

				// A download that finished with errors reports Downloaded, not an error.
				if (Downloader.State == OperationState.CompletedWithError)
				{
					return ProcessState.Downloaded;
				}

				if (Converter.State == OperationState.Cancelled)
				{
					return ProcessState.Cancelled;
				}

				if (Downloader.State == OperationState.Cancelled && Converter.State != OperationState.Processing)
				{
					return ProcessState.Cancelled;
				}

				// Any other combination with the converter not processing reports Cancelled.
				if (Converter.State != OperationState.Processing)
				{
					return ProcessState.Cancelled;
				}

				return ProcessState.None;
			}
		}
	}
}
