/*
 * Builds a DVD from a list of media tracks by treating the whole disc as a single conversion
 * source and handing the work to a CDVDMenu object that is polled for progress. The caller runs
 * Init, then PrepareToConvert (which creates the menu object), then adds tracks and builds
 * SourceQueue, then calls Convert, which picks the output folder and starts _timer.
 * CheckConvertStatus runs on each poll: its first poll calls ConvertTrack, later polls report
 * progress, and it finishes, fails or cancels the run from the menu's progress value. Pause,
 * Resume and Cancel act on the same shared State, _timer and the single SourceQueue entry.
 * OpenEditedSource and AddAdvertising build composite media sources for slideshows and a trailing
 * advertising image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;
using Common.Presets;
using Common.Statistics;
using FMDVDMenuLib;
using WelroTo;
using FMMediaSourceLib;
using FMTransformBaseLib;
using NLog;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Services.Watermark;
using ConverterCommon.Statistics;
using Common.Tools;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Tools;

namespace VideoConverter.Models
{
    public partial class DVDConverter : ConverterBase
    {
        #region Fields
        private Guid _conversionSessionGuid;
        private CDVDMenu _DVDMenu;
        private bool _DVDIntTemp;
        private readonly DVDSettings _DVDSettings;

        /// <summary>
        /// In the same microsecond units as the constant below (300,000,000 for five minutes), this
        /// is 2 seconds.
        /// </summary>
        private const int AdvertisingDuration = 2000000;
        private const int MaxVideoDurationWhithoutAdvertising = 300000000; /* 5 minute */

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private string _dvdPath;
        /// <summary>
        /// Lazily picks a new GUID-named folder beside the temp folder, in its parent directory.
        /// Once chosen, the path stays fixed for this converter's lifetime, and Init does not reset
        /// it.
        /// </summary>
        protected string _DVDPath
        {
            get
            {
                if (_dvdPath == null)
                {
                    _dvdPath = Path.Combine(Directory.GetParent(Options.Instance.TempFolder).FullName, Guid.NewGuid().ToString());
                }
                return _dvdPath;
            }
        }

        private string _tmpdvdPath;
        /// <summary>
        /// Works the same way as _DVDPath but uses a separate GUID. CheckConvertStatus deletes this
        /// folder at the end of a run.
        /// </summary>
        protected string _tmpDVDPath
        {
            get
            {
                if (_tmpdvdPath == null)
                {
                    _tmpdvdPath = Path.Combine(Directory.GetParent(Options.Instance.TempFolder).FullName, Guid.NewGuid().ToString());
                }
                return _tmpdvdPath;
            }
        }
        #endregion

        #region Ctor
        public DVDConverter(DVDSettings dvdSettings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager,
            LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings)
            : base(dvdSettings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService, environmentProvider, applicationSettings)
        {
            this._DVDSettings = dvdSettings;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gives OutputDirectory combined with DiscName. For example, "D:\Out" and "Holiday" give
        /// "D:\Out\Holiday". It returns an empty string when there are no DVD settings.
        /// </summary>
        public override string OutputFolder
        {
            get
            {
                if (_DVDSettings != null)
                {
                    return Path.Combine(_DVDSettings.OutputDirectory, _DVDSettings.DiscName);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns null when there is no template list or when MenuTemplateIndex is at or past the
        /// end of the list.
        /// </summary>
        private DVDMenuTemplate SelectedMenuTemplate
        {
            get
            {
                if (_DVDSettings.MenuTemplateList == null || _DVDSettings.MenuTemplateList.Count <= _DVDSettings.MenuTemplateIndex)
                {
                    return null;
                }
                return _DVDSettings.MenuTemplateList[_DVDSettings.MenuTemplateIndex];
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resets per-run counters, queues and tracks before the base reset. A leftover no-image
        /// file is removed on a best-effort basis, and a failed delete is only logged.
        /// </summary>
        public override void Init()
        {
            _logger.Info("Init");
            SlideShowTrack = null;
            _progress = 0;
            State = OperationState.Ready;
            TotalDuration = 0L;
            _convertedTracksDuration = 0L;
            SourceQueue.Clear();
            _DVDIntTemp = false;
            Tracks.Clear();

            // clean no image from previous conversion
            if (System.IO.File.Exists(_tmpNoImagePath))
            {
                try
                {
                    System.IO.File.Delete(_tmpNoImagePath);
                }
                catch (Exception)
                {
                    _logger.Info("Can not delete no image");
                }
            }

            base.Init();
        }

        /// <summary>
        /// Only the SaveISO action needs its output directory to exist up front. If creating it
        /// fails, the state is set to Error with CantCreateFiles and the method returns false, and
        /// the caller should not continue.
        /// </summary>
        public override bool PrepareToConvert(int trackCount)
        {
            _logger.Info("PrepareToConvert function begin");
            TrackCount = trackCount;
            // A fresh menu object is made for every run, and every later call assumes it is there.
            // CheckConvertStatus skips polling while it is null.
            _DVDMenu = new CDVDMenu();

            // CurrentTrackIndex -1 tells CheckConvertStatus that ConvertTrack has not been started
            // yet.
            CurrentTrackIndex = -1;
            // set up, not started: Ready reads as a finished source
            State = OperationState.Wait;

            if (_DVDSettings.BurnAction == BurnActionEnum.SaveISO)
            {
                string outputFolder = this._DVDSettings.OutputDirectory;
                if (!Directory.Exists(outputFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(outputFolder);
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Converter.PrepareToConvert Exception: " + e);
                        State = OperationState.Error;
                        Error = ErrorType.CantCreateFiles;
                        _logger.Info("PrepareToConvert function end");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The whole disc is one source, named after the disc; returns the estimated disc size in bytes.
        /// </summary>
        public override double CreateSourceQueue()
        {
            SourceQueue.Clear();
            TotalDuration = 0;
            // Each track's TimeSpan is converted to microseconds and summed. This single total is
            // both the source duration and the basis for the size estimate.
            foreach (var track in Tracks)
                TotalDuration += TimeSpanToMicroSecsConverter.Convert(track.Duration);
            SourceQueue.Add(new ConvertSource { Name = _DVDSettings.DiscName, Duration = TotalDuration, State = OperationState.Wait, OutputPath = OutputFolder });
            // When there is no video format, a bitrate of 0 is used, so only the audio part adds
            // to the estimate.
            _sizeInBytes = SettingsBase.FileSize(_DVDSettings.AudioFormat, _DVDSettings.VideoFormat?.Bitrate ?? 0, MicroSecsToTimeSpanConverter.Convert(TotalDuration));
            return _sizeInBytes;
        }

        /// <summary>
        /// A downloaded track joins the disc's tracks (the disc stays the one source) at its place in the user's list, opened
        /// from the temp folder; the last expected track starts the disc. One that can't be opened fails the disc (false).
        /// </summary>
        public override bool AddURLTrack(URLTrackBase track, int positionInJoin, out long sizeInBytes)
        {
            // No size is reported for the track itself; the disc-level size comes from
            // CreateSourceQueue.
            sizeInBytes = 0;
            // The track is added before it is opened, so Tracks.Count includes it even when
            // opening fails.
            Tracks.Add(track);
            MediaSource mediaSource = new MediaSourceFile();
            // A nonzero result from Open is treated as failure.
            if (mediaSource.Open(track.FileName) != 0)
            {
                FailDisc(0);
                return false;
            }
            track.MediaSource = mediaSource;
            if (KeepPositionUntilLastTrack(track, positionInJoin))
                Convert();
            return true;
        }

        /// <summary>
        /// With no tracks the run finishes at once and the timer never starts; until the last expected track (a download)
        /// has come the run stays Waiting, and that track starts it. Otherwise SourceQueue must hold at least one entry.
        /// </summary>
        public override void Convert()
        {
            _logger.Info("Convert function begin");
            if (TrackCount == 0)
            {
                State = OperationState.Finished;
                return;
            }
            if (Tracks.Count != TrackCount)
                return;
            // For SaveFolder, an existing target gets a numbered suffix. For example, if "Disc"
            // and "Disc (1)" both exist, the output becomes "Disc (2)".
            if (_DVDSettings.BurnAction == BurnActionEnum.SaveFolder)
            {
                if (Directory.Exists(_DVDSettings.OutputPath))
                {
                    int i = 1;
                    while (Directory.Exists(_DVDSettings.OutputPath + " (" + i + ")"))
                    {
                        ++i;
                    }
                    SourceQueue[0].OutputPath = _DVDSettings.OutputPath + " (" + i + ")";
                }
                else
                {
                    SourceQueue[0].OutputPath = _DVDSettings.OutputPath;
                }
            }
            else if (_options.TempFolder != null)
            {
                SourceQueue[0].OutputPath = _DVDPath;
            }
            State = OperationState.Converting;

            // ConvertTrack is not called here. CheckConvertStatus calls it on the first poll that
            // reads progress -1 while CurrentTrackIndex is still -1.
            _timer.Start();
            _logger.Info("Convert function end");
        }

        public override void CheckConvertStatus(Object obj, EventArgs e)
        {
            // DoEvents runs before any checks, so pending UI work is handled on every poll,
            // including polls that return early.
            DoEvents();

			_logger.Debug("CheckConvertStatus");
            if ( base.CheckDelayPause() )
                return;

            if (_DVDMenu == null)
            {
                return;
            }

            // The progress is read once per poll. If the getter throws, it yields 0, which the
            // default branch treats as ordinary progress.
            int currentProgress = ConvertProgress;
            _logger.Debug("CheckConvertStatus:      Progress " + currentProgress+ "          State: " + State);
            
            // A cancel is complete only once the menu reports a negative progress. Until then the
            // run stays in Cancelling and the timer keeps polling.
            if (State == OperationState.Cancelling && currentProgress < 0)
            {
                _logger.Info("CreateDVD cancelled");
                State = OperationState.Canceled;
                CloseURLTrackMediaSources();
                RestoreTransformDeleteIntervals();
                try
                {
                    _options.DeleteTempFolder();
                    if (_DVDSettings.BurnAction == BurnActionEnum.SaveFolder)
                    {
                        // Only SaveFolder writes straight into the final folder, so a partial disc
                        // there is removed recursively.
                        if (SourceQueue.Count > 0 && Directory.Exists(SourceQueue[0].OutputPath))
                        {
                            Directory.Delete(SourceQueue[0].OutputPath, true);
                        }
                    }
                }
                catch (Exception exc)
                {
                    _logger.ErrorException("CheckConvertStatus Exception", exc);
                }
                _timer.Stop();
                StatisticLog.LogTaskEnd(_conversionSessionGuid);
            }
            // After a cancel the state is Canceled, so this guard ends the poll. The guard also
            // blocks progress handling while tracks are still arriving.
            if (State != OperationState.Converting || SourceQueue.Count <= 0 || Tracks.Count != TrackCount)
                return;

            switch (currentProgress)
            {
                // A progress of -1 has two meanings. Before the first track index is set, it means
                // the work has not started, so ConvertTrack is launched. After that, if the source
                // is still Converting, it means the disc is finished.
                case -1:
                    if (CurrentTrackIndex == -1)
                    {
                        CurrentTrackIndex = 0;
                        SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                        ConvertTrack();
                        this._progress = 0;
                        _logger.Info("CheckConvertStatus function end");
                        return;
                    }
                    if (SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
                    {
                        StatisticLog.LogTaskEnd(_conversionSessionGuid);

                        SourceQueue[CurrentTrackIndex].State = OperationState.Finished;
                        State = OperationState.Finished;
                        SourceQueue[CurrentTrackIndex].ConversionEndTime = DateTime.Now;
                        LogConversionParams();
                        this._progress = 100;
                        CloseURLTrackMediaSources();
                        RestoreTransformDeleteIntervals();
                        // When the disc was built in _DVDPath, any existing target is removed
                        // first. Directory.Delete without recursion only succeeds on an empty
                        // folder, and a failure sends the run to Error.
                        if (_DVDIntTemp)
                        {
                            try
                            {
                                if (Directory.Exists(SourceQueue[0].OutputPath))
                                {
                                    Directory.Delete(SourceQueue[0].OutputPath);
                                }

                                String tempPath = _DVDPath;
                                _logger.Debug("Try move folder " + tempPath + " to folder " + SourceQueue[0].OutputPath);
                                try
                                {
                                    Directory.Move(tempPath, SourceQueue[0].OutputPath);
                                }
                                catch (Exception)
                                {
                                    // Access denied if folder moves to another drive
                                    ConverterBase.CopyFolder(tempPath, SourceQueue[0].OutputPath);
                                    Directory.Delete(tempPath, true);
                                }
                            }
                            catch (Exception exc)
                            {
                                _logger.Warn("Can not move folder: " + exc);
                                State = OperationState.Error;
                                SourceQueue[CurrentTrackIndex].State = OperationState.Error;
                            }
                        }

                        // reset the output folder attributes
                        try
                        {
                            // Setting the attributes to Directory alone clears flags such as
                            // read-only or hidden. Failures here are ignored because the disc is
                            // already done.
                            DirectoryInfo di = new DirectoryInfo(SourceQueue[0].OutputPath);
                            di.Attributes = FileAttributes.Directory;
                        }
                        catch (Exception)
                        {
                        }
                        ConvertFinishedCall(CurrentTrackIndex);
                    }
                    // The timer stops in both cases of -1, so polling ends even if the source was
                    // not in Converting.
                    _timer.Stop();
                    try
                    {
                        String tempdvdPath = _tmpDVDPath; // to not create temp tempdir again
                        if (Directory.Exists(tempdvdPath))
                        {
                            _logger.Debug("Delete temp dvd folder");
                            Directory.Delete(tempdvdPath, true);
                        }
                    }
                    catch (Exception exc)
                    {
                        _logger.ErrorException("CheckConvertStatus Exception: ", exc);
                    }
                    _logger.Info("CheckConvertStatus function end");
                    break;
                // A progress of -2 is treated as failure. Resources are released, the temp folder
                // is removed on a best-effort basis, and the single source and the run are both
                // marked Error.
                case -2:
                    StatisticLog.LogTaskEnd(_conversionSessionGuid);

                    CloseURLTrackMediaSources();
                    RestoreTransformDeleteIntervals();
                    _timer.Stop();
                    try
                    {
                        _options.DeleteTempFolder();
                    }
                    catch (Exception exc)
                    {
                        _logger.ErrorException("CheckConvertStatus Exception: ", exc);
                    }
                    SourceQueue[CurrentTrackIndex].State = OperationState.Error;
                    State = OperationState.Error;
                    ConvertFinishedCall(CurrentTrackIndex);
                    break;
                default:
                    UpdateProgress(currentProgress);
                    break;
            }
        }

        /// <summary>
        /// Negative values are skipped because they are status codes, not percentages. There is
        /// only ever one source, so the progress always goes to index 0.
        /// </summary>
        public override void UpdateProgress(int progress)
        {
            if (progress >= 0)
            {
                this._progress = progress;
                SourceQueue[0].Percent = this._progress;
                PercentChangedCall(0);
            }
        }

        /// <summary>
        /// The join source takes the fixed JoinDuration. The returned size uses bitrate 0 when the
        /// source has no video format.
        /// </summary>
        public override double CreateJoinSource(ConvertSource source)
        {
            source.Duration = TimeSpanToMicroSecsConverter.Convert(SettingsBase.JoinDuration);
            int bitrate = source.VideoFormat != null ? source.VideoFormat.Bitrate : 0;
            return SettingsBase.FileSize(source.AudioFormat, bitrate, MicroSecsToTimeSpanConverter.Convert(source.Duration));
        }

        /// <summary>
        /// Fades the images of a slideshow into each other and sizes every image to the DVD frame.
        /// When an audio file is present, it adds that file as background music fitted to the
        /// slideshow's length, with a fade-in and a fade-out.
        /// </summary>
        public virtual FMMediaSourceLib.MediaSourceStreams OpenEditedSource(SlideShowTrack track, Preset preset)
        {
            _logger.Debug("OpenEditedSource(SlideShowTrack) function begin");

            MediaSourceImage mediaSource = track.MediaSources[0];
            mediaSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval);

            MediaSourceJoin mediaSourceJoin = new MediaSourceJoin();
            List<object> pics = new List<object>();

            int i;
            // The loop count is ImageFileNameList.Count, so MediaSources must hold at least that
            // many entries.
            for (i = 0; i < track.ImageFileNameList.Count; i++)
            {
                pics.Add(track.MediaSources[i] as MediaSource);
            }

            for (i = 0; i < track.ImageFileNameList.Count; i++)
            {
                mediaSource = (pics[i] as MediaSourceImage);
                // Transition time is converted from milliseconds to microseconds. The first and
                // last images get half of it added, and inner images get all of it. For example, a
                // 3 s interval with a 1000 ms transition gives 3,500,000 µs for the end images and
                // 4,000,000 µs for the inner ones.
                if (i == 0 || i == track.ImageFileNameList.Count - 1)
                {
                    mediaSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 500;
                }
                else
                {
                    mediaSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 1000;

                }
                // Every image except the last fades into the next one, and the last has no
                // transition.
                if (i < track.ImageFileNameList.Count - 1)
                {
                    mediaSourceJoin.Add(
                        mediaSource, FM_TRANSITION.FM_TRANSITION_FADE, track.TransitionTimeMillisec * 1000);
                }
                else
                {
                    mediaSourceJoin.Add(
                        mediaSource, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                }
            }
            int width = _DVDSettings.VideoFormat.Width;
            int height = _DVDSettings.VideoFormat.Height;
            int frameAspectX = _DVDSettings.VideoFormat.FrameAspectX;
            int frameAspectY = _DVDSettings.VideoFormat.FrameAspectY;

            _slideShowWidth = width;
            _slideShowHeight = height;
            // The size is taken from the DVD video format, and the frame aspect ratio is kept.
            // _slideShowWidth and _slideShowHeight record that size for the rest of the converter.
            for (int j = 0; j < pics.Count; j++)
            {
                (pics[j] as MediaSourceImage).SetSizeByFrameAspect(width, height, frameAspectX, frameAspectY);
            }

            MediaSourceSyncReader mediaSourceSync = new MediaSourceSyncReader();
            mediaSourceSync.AddTrack(
                (int)MSS_TRACK_TYPE.MST_VIDEO, 0, mediaSourceJoin, 0);

            // The fade-in runs from time 0 to FadeStart, raising the volume from 5 to 100. The
            // fade-out covers the last FadeEnd of the joined slideshow, lowering it from 100 to 5.
            TransformAudioFade fadeStart = new TransformAudioFade();
            fadeStart.SetTimeAction(0, TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeStart));
            fadeStart.VolumeStart = 5;
            fadeStart.VolumeEnd = 100;

            TransformAudioFade fadeEnd = new TransformAudioFade();
            fadeEnd.SetTimeAction(mediaSourceJoin.Duration - TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeEnd), mediaSourceJoin.Duration);
            fadeEnd.VolumeStart = 100;
            fadeEnd.VolumeEnd = 5;

            TransformQueue transformQueue = new TransformQueue();
            transformQueue.Add(fadeStart);
            transformQueue.Add(fadeEnd);

            // Music is added only when an audio file name is set, the track is flagged as audio
            // and the file exists. Otherwise the result has video only.
            if (!string.IsNullOrEmpty(track.AudioFileName) && track.IsAudio && File.Exists(track.AudioFileName))
            {
                MediaSourceFile mediaSourceFile = new MediaSourceFile();
                mediaSourceFile.Open(track.AudioFileName);
                if (mediaSourceJoin.Duration > mediaSourceFile.Duration)
                {
                    MediaSourceJoin mediaSourceJoinMusic = new MediaSourceJoin();
                    // The music is looped enough times to cover the slideshow, and then everything
                    // past the slideshow's end is cut. For example, a 25 s slideshow and 10 s
                    // music give count 3, which makes 30 s of music, and the last 5 s is deleted.
                    int count = (int)(mediaSourceJoin.Duration / mediaSourceFile.Duration) + 1;
                    for (int j = 0; j < count; j++)
                    {
                        mediaSourceJoinMusic.Add(
                            mediaSourceFile, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                    }
                    DeleteInterval intervalMusicJoin = new DeleteInterval();
                    intervalMusicJoin.AddInterval((long)(mediaSourceJoin.Duration + 1), mediaSourceJoinMusic.Duration);
                    mediaSourceJoinMusic.SetDeleteInterval(intervalMusicJoin);
                    mediaSourceJoinMusic.SetTrackTransform(
                        (int)MSS_TRACK_TYPE.MST_AUDIO, 0, transformQueue);
                    mediaSourceSync.AddTrack(
                        (int)MSS_TRACK_TYPE.MST_AUDIO, 0, mediaSourceJoinMusic, 0);
                }
                else
                {
                    // Music at least as long as the slideshow is trimmed from just past the
                    // slideshow's end to the end of the file.
                    DeleteInterval intervalMusic = new DeleteInterval();
                    intervalMusic.AddInterval((long)(mediaSourceJoin.Duration + 1), mediaSourceFile.Duration);
                    mediaSourceFile.SetDeleteInterval(intervalMusic);
                    mediaSourceFile.SetTrackTransform(
                        (int)MSS_TRACK_TYPE.MST_AUDIO, 0, transformQueue);
                    mediaSourceSync.AddTrack(
                        (int)MSS_TRACK_TYPE.MST_AUDIO, 0, mediaSourceFile, 0);
                }
            }

            _logger.Info("OpenEditedSource(SlideShowTrack) function end");
            return mediaSourceSync as MediaSourceStreams;
        }

        /// <summary>
        /// Sends one statistics message built from the first track, the DVD codecs and the selected
        /// menu template. It uses a new GUID rather than _conversionSessionGuid.
        /// </summary>
        private void SendConvertationStatistics()
        {
            new FvcStatisticsCollectorBuilder()
                                .WithStatisticsSender(StatisticsSenders.Instance.Conversion)
                                .SetConversionInfo(Guid.NewGuid(), Tracks[0], _DVDSettings.VideoFormat.CodecBSTR,
                                                   _DVDSettings.AudioFormat.CodecBSTR,
                                                   new StatisticFormatSettings("DVD",
                                                                               _DVDSettings.MenuTemplateIndex,
                                                                               _DVDSettings.MenuTemplateList[_DVDSettings.MenuTemplateIndex].UserBackgroundEnable, "dvd"), _options)
                                .GetCollector().SendMessage();
        }

        /// <summary>
        /// Exceptions are logged and end the run in Error. Statistics are sent first, so a
        /// failure there also skips CreateDVD.
        /// </summary>
        public override void ConvertTrack()
        {
            try
            {
                _logger.Info("ConvertTrack function begin");
                SourceQueue[0].ConversionStartTime = DateTime.Now;
                SendConvertationStatistics();
                CreateDVD();
                _logger.Info("ConvertTrack function end");
            }
            catch (Exception e)
            {
                _logger.Error("Converter.ConvertTrack Exception : " + e);
                StatisticLog.LogTaskEnd(_conversionSessionGuid);
                CloseURLTrackMediaSources();
                RestoreTransformDeleteIntervals();
                _timer.Stop();
                // The index is checked because ConvertTrack can fail before the source has a valid
                // index.
                if (0 <= CurrentTrackIndex && CurrentTrackIndex < SourceQueue.Count)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Error;
                }
                State = OperationState.Error;
                ConvertFinishedCall(CurrentTrackIndex);
            }
        }

        /// <summary>
        /// Pausing is only possible from Converting. When pausing is not possible right now, only
        /// _delayPause is set, so the timer keeps running and the menu builder is not paused.
        /// </summary>
        public override void Pause()
        {
            if (State == OperationState.Converting)
            {
                State = OperationState.Pausing;

                if (!CanPause)
                {
                    _delayPause = true;
                    return;
                }

                _timer.Stop();
                // The source and the menu are paused only while the source is converting. The
                // timer is stopped either way.
                if (0 <= CurrentTrackIndex && CurrentTrackIndex < SourceQueue.Count
                    && SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Pausing;
                    _DVDMenu.Pause();
                    StateChangedCall(CurrentTrackIndex);
                }
            }
        }

        /// <summary>
        /// A pause that was only delayed is undone by clearing the flag. The timer never stopped,
        /// so it is not restarted.
        /// </summary>
        public override void Resume()
        {
            if (_delayPause)
            {
                _delayPause = false;
                State = OperationState.Converting;
                return;
            }

            if (State == OperationState.Pausing && CanPause)
            {
                State = OperationState.Converting;
                _timer.Start();
                if (0 <= CurrentTrackIndex && CurrentTrackIndex < SourceQueue.Count
                    && SourceQueue[CurrentTrackIndex].State == OperationState.Pausing)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                    _DVDMenu.Resume();
                    StateChangedCall(CurrentTrackIndex);
                }
            }
        }

        /// <summary>
        /// A running or paused disc asks the menu to cancel and waits in Cancelling for
        /// CheckConvertStatus to see the end. Any other state is canceled and closed at once.
        /// </summary>
        public override void Cancel()
        {
            _logger.Info("Cancel function begin");
            if (State == OperationState.Converting || State == OperationState.Pausing)
            {
                _logger.Info("Cancel");
                _DVDMenu.Cancel();
                if (CurrentTrackIndex != -1)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Canceled;
                    ConvertFinishedCall(CurrentTrackIndex);
                }
                // A paused run has its timer stopped, so the timer is restarted so that polling
                // can notice the cancel completing.
                if (State == OperationState.Pausing)
                {
                    _timer.Start();
                }
                State = OperationState.Cancelling;
            }
            else
            {
                State = OperationState.Canceled;
                Close();
            }
            _logger.Info("Cancel function end");
        }

        /// <summary>
        /// Reads the menu builder's progress, which CheckConvertStatus uses both as a percentage
        /// and as the status codes -1 and -2. Any exception is logged and reported as 0.
        /// </summary>
        public override int ConvertProgress
        {
            get
            {
                try
                {
                    return _DVDMenu.GetProgress();
                }
                catch (Exception e)
                {
                    _logger.InfoException("ConvertProgress get property", e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns true if the path holds any listed character, including the dot and the space.
        /// For example, "My Disc" returns true and "MyDisc" returns false.
        /// </summary>
        public static bool ContainsBadCharacters(string path)
        {
            char[] invalidPathChars = {'&', '#', '=', '\'', '~', '`', '%', '^', '@', '$', '+', '.', ' '};

            return !(path.IndexOfAny(invalidPathChars) == -1);
        }

        /// <summary>
        /// Appends the advertising image after the given source in a new join with no transitions,
        /// and returns the join. The image is sized only when both a video format and a preset
        /// video are present.
        /// </summary>
        private MediaSource AddAdvertising(MediaSource source, FormatCodecVideo formatVideo, int advertisingDuration)
        {
            MediaSourceDravoto dravoto = new MediaSourceDravoto();
            string advertisingImagePath = this.GetAdvertisingImagePath();
            dravoto.Open(advertisingImagePath);
            dravoto.DurationOriginal = advertisingDuration;
            Preset fvideo = _DVDSettings.LoadPreset();
            if (formatVideo != null && fvideo.Video != null)
            {
                int aspectX = 1;
                int aspectY = 1;
                // The format's aspect ratio is used only if both parts are above 1. Otherwise 1:1
                // is used, so 16:9 passes through while 0:0 or 1:1 becomes 1:1.
                if (formatVideo.AspectX > 1 && formatVideo.AspectY > 1)
                {
                    aspectX = formatVideo.AspectX;
                    aspectY = formatVideo.AspectY;
                }
                dravoto.SetSizeBySampleAspect(formatVideo.Width, formatVideo.Height, aspectX, aspectY);
            }
            MediaSourceJoin join = new MediaSourceJoin();
            join.Add(source, FM_TRANSITION.FM_TRANSITION_NONE, 0);
            join.Add(dravoto, FM_TRANSITION.FM_TRANSITION_NONE, 0);
            return join as MediaSource;
        }

        /// <summary>
        /// Resolves Resources\advertising.png relative to the directory of the running assembly,
        /// not the current working directory.
        /// </summary>
        private string GetAdvertisingImagePath()
        {
            return Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName, "Resources\\advertising.png");
        }
        #endregion
    }
}
