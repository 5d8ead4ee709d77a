/*
 * Converts queued tracks into output files in the temp folder. Tracks at or over
 * MaxYoutubeVideoLength are split into parts, and in join mode consecutive tracks are grouped into
 * parts that fit under that limit. AddURLTrack, after PrepareToConvert, opens each downloaded file
 * and builds ConvertSource entries with per-part delete intervals, formats and a running size
 * estimate in _sizeInBytes. Convert stamps unique output paths and starts _timer;
 * CheckConvertStatus, shaped as an event handler, is the polling step that starts the next waiting
 * source through ConvertTrack and marks finished ones. Pause, Resume and Cancel only change State,
 * the current source and the timer, and the polling step finishes cancellation.
 */
using ConverterCommon;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.Tools;
using Common;
using Common.CodecProfiles;
using Common.Presets;
using Common.Tools;
using WelroTo;
using FMMediaSourceLib;
using FMTransformBaseLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using NLog;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager.YouTubeUploader;

namespace VideoConverter.Models.Converter
{
    /// <summary>
    ///     YouTube converter
    /// </summary>
    public partial class YoutubeConverter : FormatConverter
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Hands the shared services to FormatConverter and keeps the settings, options,
        /// environment provider and application settings that this class reads later.
        /// </summary>
        public YoutubeConverter(YouTubeSettings youTubeSettings, IOptions options, Func<bool> needToAddBranding,
            ITempFolderManager tempFolderManager, LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings)
            : base(youTubeSettings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService)
        {
            // Every split and grouping decision compares against this ten-hour limit. A single
            // track of exactly ten hours is split, because CreateYoutubeSource keeps one source
            // only when the duration is strictly less.
            MaxYoutubeVideoLength = TimeSpan.FromHours(10);
            _youTubeSettings = youTubeSettings;
            _options = options;
            _environmentProvider = environmentProvider;
            _applicationSettings = applicationSettings;
        }

        /// <summary>
        /// Outputs are written to the temp folder, so this is also the folder ConvertTrack checks
        /// for free space. It is empty when there are no settings or no temp folder.
        /// </summary>
        public override string OutputFolder
        {
            get
            {
                if (_youTubeSettings == null)
                {
                    return string.Empty;
                }

                return _options.TempFolder ?? string.Empty;
            }
        }

        #region Methods

        /// <summary>
        /// Resets the per-batch counters, queue, join map and tracks so a new batch starts from
        /// nothing, then runs base.Init after the local reset.
        /// </summary>
        public override void Init()
        {
            _logger.Info("Init");
            SlideShowTrack = null;

            _progress = 0;
            State = OperationState.Ready;

            TotalDuration = 0;
            _convertedTracksDuration = 0;

            SourceQueue.Clear();
            _URLTracksInJoin = null;
            Tracks.Clear();
            // A failed delete is only logged, so Init still reaches base.Init.
            if (File.Exists(_tmpNoImagePath))
            {
                try
                {
                    File.Delete(_tmpNoImagePath);
                }
                catch (Exception)
                {
                    _logger.Info("Can not delete no image");
                }
            }

            base.Init();
        }

        /// <summary>
        /// Must run before the tracks are added. TrackCount is the expected number of tracks, which
        /// later code compares with Tracks.Count to tell whether every track has arrived.
        /// CurrentTrackIndex -1 tells CheckConvertStatus that no source has been started yet.
        /// </summary>
        public override bool PrepareToConvert(int trackCount)
        {
            _logger.Info("PrepareToConvert function begin");
            TrackCount = trackCount;

            _converter = new ValviNia.VideoConverter();
            CurrentTrackIndex = -1;
            State = OperationState.Ready;
            return true;
        }

        /// <summary>
        /// Called once per downloaded track. The out value is the running _sizeInBytes total, not
        /// the size of this track alone, and it is 0 in join mode until the last expected track
        /// arrives. It returns false only when the downloaded file cannot be opened.
        /// </summary>
        public override bool AddURLTrack(URLTrackBase track, int positionInJoin, out long sizeInBytes)
        {
            _logger.Info("AddURLTrack to converter");

            var mediaSourceFile = new MediaSourceFile();

            Tracks.Add(track);

            // In join mode each track is recorded under its positionInJoin so ReorganizeURLTracks
            // can put Tracks in join order once all have arrived. A repeated positionInJoin makes
            // Dictionary.Add throw.
            if (JoinSettings.Join && TrackCount > 1)
            {
                if (_URLTracksInJoin == null)
                {
                    _URLTracksInJoin = new Dictionary<int, URLTrackBase>();
                }
                _URLTracksInJoin.Add(positionInJoin, track);
            }

            var source = new ConvertSource();

            // Any non-zero result from Open is treated as a failure to read the downloaded file.
            int result = mediaSourceFile.Open(Path.Combine(_options.TempFolder, track.FileName));
            if (result != 0)
            {
                sizeInBytes = 0;

                // When the whole batch forms one output (a join or a single track), one failure
                // sinks it: the first queue entry carries the error and the converter itself goes
                // to ConversionError. With several separate tracks only this track gets an error
                // source appended and the others go on.
                if ((JoinSettings.Join && TrackCount > 1) || TrackCount == 1)
                {
                    // NOTE: Creating source (for error message only)!!!
                    if (SourceQueue.Count == 0)
                    {
                        var newSource = new ConvertSource();
                        SourceQueue.Add(newSource);
                        SourceQueue[0].Track = track;
                    }

                    SourceQueue[0].State = OperationState.ConversionError;
                    State = OperationState.ConversionError;
                    Close();
                }
                else
                {
                    source.Duration = TimeSpanToMicroSecsConverter.Convert(track.Duration);
                    source.Name = track.Title;
                    source.Track = Tracks[Tracks.Count - 1];
                    source.State = OperationState.ConversionError;
                    SourceQueue.Add(source);
                }
                // Listeners are told about the last queue entry, which is the one just marked as
                // failed.
                StateChangedCall(SourceQueue.Count - 1);
                return false;
            }

            _logger.Debug("Downloaded track duration: " + MicroSecsToTimeSpanConverter.Convert(mediaSourceFile.Duration));

            track.MediaSource = mediaSourceFile as MediaSource;

            // The order can only be fixed once the last expected track is in, and the map is then
            // dropped because it is not needed any more.
            if (JoinSettings.Join && TrackCount > 1 && TrackCount == Tracks.Count)
            {
                ReorganizeURLTracks();
                _URLTracksInJoin = null;
            }

            _logger.Debug("CreateSourceQueue function begin");
            var preset = LoadPreset();
            var videoCodecPreset = LoadCodecPreset(_youTubeSettings);
            sizeInBytes = 0;
            // In join mode nothing is queued until every track has arrived; then the whole queue
            // is rebuilt and conversion starts at once. Otherwise only the sources appended for
            // this track get FillFormats, so earlier estimates are not added twice: with 2 sources
            // already queued and a 15-hour track adding 2 parts, the loop covers indexes 2 and 3.
            if (JoinSettings.Join && TrackCount > 1)
            {
                if (TrackCount == Tracks.Count)
                {
                    SourceQueue.Clear();
                    CreateYoutubeSourceQueue();
                    sizeInBytes = (long)_sizeInBytes;
                    Convert();
                }
            }
            else
            {
                int count = SourceQueue.Count;
                CreateYoutubeSource(track);
                for (int i = count; i < SourceQueue.Count; i++)
                {
                    _sizeInBytes += FillFormats(preset, videoCodecPreset, SourceQueue[i]);
                }
                sizeInBytes = (long)_sizeInBytes;
            }
            return true;
        }

        /// <summary>
        /// With no expected tracks the run finishes at once without starting the timer.
        /// </summary>
        public override void Convert()
        {
            _logger.Info("Convert function begin");

            if (TrackCount == 0)
            {
                State = OperationState.ConversionFinished;
                return;
            }

            for (int i = 0; i < SourceQueue.Count; i++)
            {
                // Each path keeps only its file name without extension, gets the current tick
                // count and the preset extension appended, and is placed in the temp folder. A
                // source whose output file is "Clip.mp4" becomes "Clip" plus ticks plus "." plus
                // the preset extension, so repeated runs write new files.
                SourceQueue[i].OutputPath = Path.Combine(_options.TempFolder ?? string.Empty, Path.GetFileNameWithoutExtension(SourceQueue[i].OutputPath) + DateTime.Now.Ticks + "." + _youTubeSettings.Preset.FormatFile.Extension);
            }

            State = OperationState.Converting;
            _timer.Start();

            _logger.Info("Convert function end");
        }

        /// <summary>
        /// One polling step. DoEvents runs first so the UI stays responsive, and a pending delayed
        /// pause makes the step return early. The step then handles a finished cancellation, a
        /// missing input, the start of the first source, the end of the current source and the move
        /// to the next one, and finally progress.
        /// </summary>
        public override void CheckConvertStatus(object obj, EventArgs e)
        {
            DoEvents();

            _logger.Debug("CheckConvertStatus");
            if (CheckDelayPause())
            {
                return;
            }

            if (_converter != null)
            {
                _logger.Debug("Before progress");
                int progress = ConvertProgress;
                _logger.Debug("CheckConvertStatus:      Progress " + progress.ToString() + "          State: " + State);

                // Cancel only sets State to Canceled; cleanup waits here until the converter
                // reports -1. Then the partial output of the current source is deleted, with a
                // failed delete only logged, and the converter closes as Stopped.
                if (State == OperationState.Canceled && progress == -1)
                {
                    _logger.Info("Convert cancelled");
                    if (CurrentTrackIndex >= 0 && File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
                    {
                        _logger.Info("Delete cancelled file");
                        try
                        {
                            File.Delete(SourceQueue[CurrentTrackIndex].OutputPath);
                        }
                        catch (Exception exception)
                        {
                            _logger.WarnException(" Can not delete file ", exception);
                        }
                    }
                    Close();
                    State = OperationState.Stopped;
                    _logger.Info("Converter cancelled");
                    return;
                }

                // Nothing queued and nothing expected means there is no input to convert.
                if (SourceQueue.Count == 0 && TrackCount == 0)
                {
                    Close();
                    Error = ErrorType.NoFile;
                }

                // Progress -1 while Converting means the converter is not running a source: either
                // none has started yet or the current one has ended.
                if (progress == -1 && State == OperationState.Converting && SourceQueue.Count > 0)
                {
                    // First start. In join mode it waits until every expected track has been
                    // added. It then starts the first source still in Wait, skipping failed ones.
                    // If none is waiting the index goes back to -1 so a later step tries again.
                    if (CurrentTrackIndex == -1)
                    {
                        _progress = 0;

                        if (TrackCount != Tracks.Count && JoinSettings.Join && TrackCount > 0)
                        {
                            return;
                        }

                        CurrentTrackIndex++;
                        while (CurrentTrackIndex < SourceQueue.Count)
                        {
                            if (SourceQueue[CurrentTrackIndex].State == OperationState.Wait)
                            {
                                SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                                _logger.Info("ConvertTrack");
                                ConvertTrack();
                                break;
                            }
                            CurrentTrackIndex++;
                        }
                        if (CurrentTrackIndex == SourceQueue.Count)
                        {
                            CurrentTrackIndex = -1;
                        }
                        return;
                    }
                    else
                    {
                        // Whether the source worked is judged by whether its output file exists.
                        // Its duration is then added to _convertedTracksDuration for the overall
                        // percentage: with sources of 10 and 20 minutes, finishing the first gives
                        // 100 * 10 / 30 = 33.3.
                        if (SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
                        {
                            if (File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
                            {
                                SourceQueue[CurrentTrackIndex].ConversionEndTime = DateTime.Now;
                                LogConversionParams();
                                SourceQueue[CurrentTrackIndex].State = OperationState.ConversionFinished;
                                // An adult URL track's output is hidden when the option is on. A
                                // joined output becomes hidden when any of its tracks is an adult
                                // URL track.
                                if (SourceQueue[CurrentTrackIndex].Track is URLTrack)
                                {
                                    if ((SourceQueue[CurrentTrackIndex].Track as URLTrack).IsAdultVideo && (_options.MakeAdultVideoHidden))
                                    {
                                        File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath, FileAttributes.Hidden);                   
                                    }
                                }
                                else if (JoinSettings.Join && Tracks.Count > 1)
                                {
                                    if (_options.MakeAdultVideoHidden)
                                    {
                                        for (int i = 0; i < Tracks.Count; i++)
                                        {
                                            if (Tracks[i] is URLTrack && ((URLTrack)Tracks[i]).IsAdultVideo)
                                            {
                                                File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath,
                                                    FileAttributes.Hidden);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _logger.Error("Convert error: After converting output file doesn't exist");
                                SourceQueue[CurrentTrackIndex].State = OperationState.ConversionError;
                            }

                            ConvertFinishedCall(CurrentTrackIndex);

                            _convertedTracksDuration += SourceQueue[CurrentTrackIndex].Duration;
                            _progress = 100d * _convertedTracksDuration / TotalDuration;
                            _logger.Info("Convert track finished");
                        }

                        // Moves on to the next source still in Wait, skipping finished and failed
                        // ones. At the end of the queue the run closes and finishes unless
                        // CheckConvertErrors reports errors, but only if every expected track has
                        // been added.
                        if (CurrentTrackIndex < SourceQueue.Count - 1)
                        {
                            CurrentTrackIndex++;
                            while (CurrentTrackIndex < SourceQueue.Count)
                            {
                                if (SourceQueue[CurrentTrackIndex].State == OperationState.Wait)
                                {
                                    SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                                    StateChangedCall(CurrentTrackIndex);
                                    ConvertTrack();
                                    break;
                                }
                                CurrentTrackIndex++;
                            }
                            if (CurrentTrackIndex == SourceQueue.Count)
                            {
                                if (Tracks.Count == TrackCount)
                                {
                                    Close();
                                    if ( ! CheckConvertErrors())
                                    {
                                        State = OperationState.ConversionFinished;
                                    }
                                }
                                else
                                {
                                    // While tracks are still expected, the index is parked on the
                                    // last source. When AddURLTrack appends more sources,
                                    // CurrentTrackIndex < SourceQueue.Count - 1 becomes true again
                                    // and the next step starts them.
                                    CurrentTrackIndex = SourceQueue.Count - 1;
                                }
                            }
                        }
                        else
                        {
                            // The current source is the last one queued; finish only if no more
                            // tracks are expected.
                            if (Tracks.Count == TrackCount)
                            {
                                Close();
                                if (!CheckConvertErrors())
                                {
                                    State = OperationState.ConversionFinished;
                                }
                            }
                        }
                    }
                }

                // Any error state reached during this step closes the converter.
                if (State == OperationState.ConversionError)
                {
                    Close();
                }

                UpdateProgress(progress);
            }
        }

        /// <summary>
        /// Negative values, including the idle -1, leave the progress unchanged. With one track and
        /// one source the converter's percentage is used directly.
        /// </summary>
        public override void UpdateProgress(int progress)
        {
            if (progress >= 0)
            {
                if (TrackCount == 1 && SourceQueue.Count == 1)
                {
                    _progress = progress;
                    SourceQueue[0].Percent = _progress;
                    PercentChangedCall(0);
                }
                else
                {
                    // Overall progress counts the finished sources plus the finished share of the
                    // current one. For 10 minutes already converted and a 20-minute source at 50%
                    // out of 30 minutes, that is 100 * (10 + 10) / 30 = 66.7. This branch relies
                    // on CurrentTrackIndex pointing at a source.
                    _progress = 100d * (_convertedTracksDuration + (double)SourceQueue[CurrentTrackIndex].Duration * progress / 100d) / TotalDuration;
                    SourceQueue[CurrentTrackIndex].Percent = progress;
                    PercentChangedCall(CurrentTrackIndex);
                }
            }
        }

        /// <summary>
        ///     CreateSourceQueue
        /// </summary>
        /// <returns> Approximate file size in bytes </returns>
        public override double CreateSourceQueue()
        {
            // _sizeInBytes is reset here because CreateYoutubeSourceQueue adds to it outside join
            // mode; AddURLTrack calls CreateYoutubeSourceQueue without this reset.
            _logger.Info("CreateSourceQueue function begin");
            SourceQueue.Clear();
            _sizeInBytes = 0;
            return CreateYoutubeSourceQueue();
        }

        /// <summary>
        /// In join mode the estimate is replaced by the join queue's estimate. Otherwise each track
        /// yields one or more sources, and FillFormats sets each source's formats and returns its
        /// estimated bytes. A source whose FillFormats throws is logged and adds nothing to the
        /// total.
        /// </summary>
        private double CreateYoutubeSourceQueue()
        {
            SourceQueue.Clear();
            if (JoinSettings.Join)
            {
                _sizeInBytes = CreateYoutubeJoinSourceQueue();
                return _sizeInBytes;
            }

            var preset = LoadPreset();
            var videoCodecPreset = LoadCodecPreset(_youTubeSettings);

            foreach (var track in Tracks)
            {
                CreateYoutubeSource(track);
            }

            for (int i = 0; i < SourceQueue.Count; i++)
            {
                try
                {
                    _logger.Debug("Fill formats for youtube (before)");
                    _sizeInBytes += FillFormats(preset, videoCodecPreset, SourceQueue[i]);
                    _logger.Debug("Fill formats for youtube (after)");
                }
                catch (Exception exception)
                {
                    _logger.Error(exception.ToString());
                }
            }

            return _sizeInBytes;
        }

        /// <summary>
        /// A track under the limit becomes one source. A longer track becomes numbered parts that
        /// share one playlist name; each part converts the whole media source with a DeleteInterval
        /// that removes everything outside its own time window.
        /// </summary>
        private void CreateYoutubeSource(Track track)
        {
            ConvertSource source;
            if (track.Duration < MaxYoutubeVideoLength)
            {
                source = new ConvertSource();
                source.Track = track;
                source.Name = track.Title;
                source.Duration = TimeSpanToMicroSecsConverter.Convert(track.Duration);

                // The name is passed by ref, so the call can change it in place before it is used
                // for the output path.
                ContainsUnwantedSymbols(ref source.Name);

                if (_options.TempFolder != null)
                {
                    source.OutputPath = Path.Combine(_options.TempFolder, track.OutputFileName);
                }
                else
                {
                    // With no temp folder the output path is just the cleaned name, with no
                    // folder.
                    source.OutputPath = source.Name;
                }

                SourceQueue.Add(source);
                return;
                }

            // NOTE: Creating playlistname once for all parts of source track:
            string playlistName = PlayListNameBuilder.Build(track.Title);

            // All durations and interval bounds below are in microseconds.
            long duration = TimeSpanToMicroSecsConverter.Convert(track.Duration);
            long durationSaved = duration; // NOTE: Save duration before split
            int part = 1;
            long maxDuration = TimeSpanToMicroSecsConverter.Convert(MaxYoutubeVideoLength);

            DeleteInterval delIntervalBase = null;
            long mediaSourceFileDuration = durationSaved;
            // A VideoTrack carries its own edit interval. Part cuts must then be placed in the
            // untrimmed source's time, so the source's original duration is used as the end.
            if (track is VideoTrack) // NOTE: Use base deletion interval and mediaSource duration if it's a VideoTrack
            {
                delIntervalBase = (track as VideoTrack).DeleteInterval;
                mediaSourceFileDuration = ((MediaSourceFile) track.MediaSource).DurationOriginal;
            }
            if (delIntervalBase == null) // NOTE: When we don't have any base transformations
            {
                // Plain split with a 25-hour track: part 1 deletes 10h to 25h and lasts 10h; part
                // 2 deletes 0 to 10h and 20h to 25h; part 3 deletes 0 to 20h and lasts 5h.
                // duration then becomes -5h and the loop ends.
                while (duration > 0)
                {
                    source = new ConvertSource { Name = MiroVia.Part+" "+part.ToString() };
                    ContainsUnwantedSymbols(ref source.Name); // NOTE: We need these symbols for playlist name only
                                                                                               // and now we save it before split
                    source.Track = track;

                    if (_options.TempFolder != null)
                    {
                        source.OutputPath = Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) + source.Name) + '.' + _youTubeSettings.Preset.FormatFile.Extension;
                    }
                    else
                    {
                        source.OutputPath = Path.GetFileNameWithoutExtension(track.OutputFileName)
                            + source.Name + '.' + _youTubeSettings.Preset.FormatFile.Extension;
                    }

                    var delInterval = new DeleteInterval();
                    // Every part after the first drops the time that the earlier parts already
                    // cover.
                    if (part != 1)
                    {
                        long start = (durationSaved - duration);
                        delInterval.AddInterval(0, start);
                    }

                    if (duration > maxDuration)
                    {
                        long start = (durationSaved - duration) + maxDuration;
                        long end = durationSaved;
                        delInterval.AddInterval(start, end);

                        source.Duration = maxDuration;
                    }
                    else
                    {
                        source.Duration = duration;
                    }

                    source.DelInterval = delInterval;
                    source.Playlist = playlistName;

                    SourceQueue.Add(source);

                    duration -= maxDuration;
                    part++;
                }
            }
            else // NOTE: Using base delete intervals inside DeleteInterval
            {
                // With a base edit, each part's length is counted on the edited timeline, where
                // maxDuration applies, and its cut is mapped back to source time. durationSaved
                // serves as the end of the edited timeline.
                long cutPoint = 0;
                while (true)
                {
                    source = new ConvertSource { Name = MiroVia.Part + " " + part.ToString() };
                    ContainsUnwantedSymbols(ref source.Name); // NOTE: We need these symbols for playlist name only
                                                                                               // and now we save it before split
                    source.Track = track;

                    if (_options.TempFolder != null)
                    {
                        source.OutputPath = Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) + source.Name) + '.' + _youTubeSettings.Preset.FormatFile.Extension;
                    }
                    else
                    {
                        source.OutputPath = Path.GetFileNameWithoutExtension(track.OutputFileName)
                            + source.Name + '.' + _youTubeSettings.Preset.FormatFile.Extension;
                    }

                    // Each part gets its own interval from CreateCopy of the base, and the
                    // AddInterval calls below go to that object, while delIntervalBase is still
                    // used for the time mapping.
                    DeleteInterval partDelInterval = delIntervalBase.CreateCopy();

                    // cutPoint holds the source-time position where the previous part ended, or
                    // 0 for the first part. This part starts there.
                    var partStart = cutPoint;
                    if (part != 1)
                    {
                        partStart = cutPoint;
                        partDelInterval.AddInterval(0, partStart);
                    }

                    // NOTE: MaxYoutubeVideoLength constraint here:
                    long editedPartStart = delIntervalBase.Source2Result(partStart);
                    // Part 1 starts at source 0, maps to edited time, and adds ten edited hours.
                    // If that passes durationSaved this is the last part and it runs to the source
                    // end. Otherwise cutPoint is the source position where those ten edited hours
                    // end.
                    long editedPartEnd = editedPartStart + maxDuration;
                    if (editedPartEnd >= durationSaved)
                    {
                        cutPoint = mediaSourceFileDuration;
                    }
                    else
                    {
                        cutPoint = delIntervalBase.Result2Source(editedPartEnd);
                    }

                    // A part that stops before the source end drops everything after cutPoint and
                    // lasts the full maximum. The last part lasts whatever edited time is left
                    // after its start.
                    if (cutPoint < mediaSourceFileDuration)
                    {
                        partDelInterval.AddInterval(cutPoint, mediaSourceFileDuration);

                        source.Duration = maxDuration;
                    }
                    else
                    {
                        source.Duration = durationSaved - editedPartStart;
                    }

                    source.DelInterval = partDelInterval;
                    source.Playlist = playlistName;

                    SourceQueue.Add(source);

                    // The loop ends once a part reaches the end of the media source.
                    if (cutPoint >= mediaSourceFileDuration)
                    {
                        break;
                    }

                    part++;
                }
            }
        }

        /// <summary>
        ///     CreateSourceQueueJoin
        /// </summary>
        private double CreateYoutubeJoinSourceQueue()
        {
            SourceQueue.Clear();

            var preset = LoadPreset();
            var videoCodecPreset = LoadCodecPreset(_youTubeSettings);

            FormatCodecVideo resultVideoFormat = null;
            FormatCodecAudio resultAudioFormat = null;

            TrackIndexForJoin(out resultVideoFormat, out resultAudioFormat);
            resultVideoFormat = OutputPropertiesCalcBase.OutputFormatVideo(preset, videoCodecPreset, resultVideoFormat,
              _youTubeSettings.Format, _options.UseCUDA);

            resultAudioFormat = OutputPropertiesCalcBase.OutputFormatAudio(preset, resultAudioFormat);

            FormatFile resultFormatFile = OutputFormatFile(preset, null);

            InitVisualizations(resultVideoFormat);

            for (int i = 0; i < Tracks.Count; i++)
            {
                if (Tracks[i].Duration >= MaxYoutubeVideoLength)
                {
                    CreateYoutubeSource(Tracks[i]);
                    continue;
                }

                // NOTE: This is the last track and it's shorter than MaxYoutubeVideoLength
                if (i >= Tracks.Count - 1)
                {
                    CreateYoutubeSource(Tracks[i]);
                    continue;
                }
                if (Tracks[i].Duration + Tracks[i + 1].Duration > MaxYoutubeVideoLength)
                {
                    CreateYoutubeSource(Tracks[i]);
                    continue;
                }

                TimeSpan overallTime = Tracks[i].Duration;
                int fromIndex = i;
                int toIndex = i + 1;
                // Example with 4h, 3h, 2h and 5h tracks: the total grows 4, 7, 9, then 9 + 5
                // exceeds 10, so tracks 0 to 2 form a group and i moves to 2. Track 3 is then the
                // last track and stands alone. The break keeps toIndex from running past the list.
                while (overallTime + Tracks[toIndex].Duration <= MaxYoutubeVideoLength)
                {
                    overallTime += Tracks[toIndex].Duration;
                    toIndex++;
                    if (toIndex == Tracks.Count)
                    {
                        break;
                    }
                }
                toIndex--;
                i = toIndex;

                // A group's Track is its last track, because i was just set to toIndex. The index
                // range tells ConvertTrack which tracks to join, and sources from
                // CreateYoutubeSource are plain ConvertSource objects without it.
                var source = new YoutubeConvertSource
                {
                    Duration = TimeSpanToMicroSecsConverter.Convert(overallTime),
                    Track = Tracks[i],
                    FirstIndexInJoin = fromIndex,
                    LastIndexInJoin = toIndex
                };
                SourceQueue.Add(source);
            }

            // One source takes its track's title and output file name. With several sources every
            // entry, including split parts made by CreateYoutubeSource, is renamed MiroVia.Part
            // plus its 1-based number, given a new path, and given a playlist built from the join
            // title, which replaces what CreateYoutubeSource set.
            if (SourceQueue.Count == 1)
            {
                SourceQueue[0].FormatFile = resultFormatFile;
                SourceQueue[0].AudioFormat = resultAudioFormat;
                SourceQueue[0].VideoFormat = resultVideoFormat;
                SourceQueue[0].Name = SourceQueue[0].Track.Title;
                ContainsUnwantedSymbols(ref SourceQueue[0].Name);
                if (_options.TempFolder != null)
                {
                    SourceQueue[0].OutputPath = Path.Combine(_options.TempFolder, SourceQueue[0].Track.OutputFileName);
                }
                else
                {
                    SourceQueue[0].OutputPath = SourceQueue[0].Name;
                }
            }
            else
            {
                for (int i = 0; i < SourceQueue.Count; i++)
                {
                    SourceQueue[i].FormatFile = resultFormatFile;
                    SourceQueue[i].AudioFormat = resultAudioFormat;
                    SourceQueue[i].VideoFormat = resultVideoFormat;
                    SourceQueue[i].Name = MiroVia.Part + " " + (i+1).ToString();
                    ContainsUnwantedSymbols(ref SourceQueue[i].Name);
                    if (_options.TempFolder != null)
                    {
                        SourceQueue[i].OutputPath = Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(SourceQueue[i].Track.OutputFileName) + SourceQueue[i].Name) + '.' + _youTubeSettings.Preset.FormatFile.Extension;
                    }
                    else
                    {
                        SourceQueue[i].OutputPath = Path.GetFileNameWithoutExtension(SourceQueue[i].Track.OutputFileName)
                            + SourceQueue[i].Name + '.' + _youTubeSettings.Preset.FormatFile.Extension;
                    }

                    // NOTE: Save playlist name for all split parts:
                    SourceQueue[i].Playlist = PlayListNameBuilder.Build(JoinSettings.Instance.Title);
                }
            }

            // NOTE: Size estimating
            return Estimator.FileSize(resultAudioFormat, resultVideoFormat.Bitrate, SizeEstimator.TotalDuration);
        }

        /// <summary>
        /// Builds a slideshow source. The images are joined with fade transitions and sized to the
        /// output frame, placed on stream 16, which ConvertTrack pairs with the video format. An
        /// optional audio file goes on stream 32, looped or trimmed to the image length, with its
        /// volume faded in and out.
        /// </summary>
        public override FMMediaSourceLib.MediaSourceStreams OpenEditedSource(SlideShowTrack track, Preset preset)
        {
            _logger.Info("OpenEditedSource(SlideShowTrack) function begin");

            MediaSourceImage singleImageSource = track.MediaSources[0];
            singleImageSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval);

            var joinImages = new MediaSourceJoin();

            var mediaSourceList = new List<object>();
            for (int i = 0; i < track.ImageFileNameList.Count; i++)
            {
                mediaSourceList.Add(track.MediaSources[i] as MediaSource);
            }

            // Creating image join using FADE tranzition between all images
            for (int i = 0; i < track.ImageFileNameList.Count; i++)
            {
                singleImageSource = mediaSourceList[i] as MediaSourceImage;

                // NOTE: track.Interval/2 before transition means showing image only for  (track.Interval - track.TransitionTimeMillisec) seconds
                if (i == 0 || i == track.ImageFileNameList.Count - 1)
                {
                    // Transition milliseconds times 500 is half a transition in microseconds. With
                    // a 5 s interval and a 1000 ms transition, the end images get 5.5 s and the
                    // middle images get 6 s, and the overlapping fades take that extra time back
                    // out.
                    singleImageSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 500;
                }
                else // NOTE: track.Interval/2 before transition + track.Interval/2 after transition
                {
                    singleImageSource.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 1000;
                }

                if (i < track.ImageFileNameList.Count - 1)
                {
                    // The transition length goes in as microseconds. The last image has no
                    // transition after it.
                    joinImages.Add(singleImageSource, FM_TRANSITION.FM_TRANSITION_FADE, track.TransitionTimeMillisec * 1000);
                }
                else
                {
                    joinImages.Add(singleImageSource, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                }
            }

            int sizeX, sizeY;
            // For MP3 output the frame size is fixed at 2 by 2 instead of using the track's size.
            if (_youTubeSettings.Format == "MP3")
            {
                sizeX = 2;
                sizeY = sizeX;
            }
            else
            {
                // NOTE: SizeX and SizeY are set inside SlideShowTrack.VideoFormat
                if ((track.VideoFormat.Width <= 0 || track.VideoFormat.Height <= 0))
                {
                    // Waits while the track is still working out its size, pumping events so that
                    // work and a Stop or Cancel can go on. Stop or Cancel ends the wait early.
                    if (track.IsSizeCalculating)
                    {
                        while (track.IsSizeCalculating)
                        {
                            DoEvents();

                            if (State == OperationState.Stopped || State == OperationState.Canceled)
                            {
                                break;
                            }
                        }
                    }
                }

                sizeX = track.VideoFormat.Width;
                sizeY = track.VideoFormat.Height;

                // The preset can change the frame size to fit its own output rules.
                if (preset != null)
                {
                    OutputPropertiesCalcBase.OutputWidthHeight(preset, sizeX, sizeY, ref sizeX, ref sizeY,_options.UseCUDA);
                }
            }

            _slideShowWidth = sizeX;
            _slideShowHeight = sizeY;

            for (int i = 0; i < mediaSourceList.Count; i++)
            {
                ((MediaSourceImage)mediaSourceList[i]).SetSizeBySampleAspect(sizeX, sizeY, 1, 1);
            }

            var multimediaSource = new MediaSourceSyncReader();
            multimediaSource.AddTrack(16, 0, joinImages, 0);

            // The fade timings come from the SlideShowTrack property, not from the track
            // parameter. The volume rises from 5 to 100 over FadeStart at the beginning and falls
            // back to 5 over FadeEnd before the end of the images.
            var fadeVideoTranformStart = new TransformAudioFade();
            fadeVideoTranformStart.SetTimeAction(0, TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeStart));
            fadeVideoTranformStart.VolumeStart = 5;
            fadeVideoTranformStart.VolumeEnd = 100;

            var fadeVideoTranformEnd = new TransformAudioFade();
            fadeVideoTranformEnd.SetTimeAction(joinImages.Duration - TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeEnd), joinImages.Duration);
            fadeVideoTranformEnd.VolumeStart = 100;
            fadeVideoTranformEnd.VolumeEnd = 5;

            var fadeVideoTranformQueue = new TransformQueue();
            fadeVideoTranformQueue.Add((TransformBase)fadeVideoTranformStart);
            fadeVideoTranformQueue.Add((TransformBase)fadeVideoTranformEnd);

            // Is track contain audio?
            if (!string.IsNullOrEmpty(track.AudioFileName) && track.IsAudio &&
                 File.Exists(track.AudioFileName))
            {
                var fileSourceForAudio = new MediaSourceFile();
                fileSourceForAudio.Open(track.AudioFileName);

                // if audio track have less or equal then all slideshow images duration
                if (joinImages.Duration > fileSourceForAudio.Duration)
                {
                    var joinAudio = new MediaSourceJoin();

                    // Shorter audio is repeated the whole number of times it fits, plus one, so
                    // the result covers the images. With 50 s of images and 20 s of audio that is
                    // 3 copies, 60 s in all, and everything from 50 s plus 1 µs on is then
                    // deleted.
                    int count = (int)(joinImages.Duration / fileSourceForAudio.Duration) + 1;

                    for (int i = 0; i < count; i++)
                    {
                        joinAudio.Add(fileSourceForAudio, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                    }

                    var resultTimeInterval = new DeleteInterval();
                    resultTimeInterval.AddInterval(joinImages.Duration + 1, joinAudio.Duration);
                    joinAudio.SetDeleteInterval(resultTimeInterval);

                    joinAudio.SetTrackTransform(32, 0, fadeVideoTranformQueue);
                    multimediaSource.AddTrack(32, 0, joinAudio, 0);
                }
                else // if audio track have more then all slideshow images duration
                {
                    // Longer audio is cut to the image length in the same way.
                    var resultTimeInterval = new DeleteInterval();
                    resultTimeInterval.AddInterval(joinImages.Duration + 1, fileSourceForAudio.Duration);
                    fileSourceForAudio.SetDeleteInterval(resultTimeInterval);

                    fileSourceForAudio.SetTrackTransform(32, 0, fadeVideoTranformQueue);
                    multimediaSource.AddTrack(32, 0, fileSourceForAudio, 0);
                }
            }

            _logger.Info("OpenEditedSource(SlideShowTrack) function end");

            return multimediaSource as MediaSourceStreams;
        }

        /// <summary>
        /// The codec preset always comes from this converter's own settings.
        /// </summary>
        public override VideoCodecPreset LoadCodecPreset()
        {
            return LoadCodecPreset(_youTubeSettings);
        }

        /// <summary>
        /// Sets up the external converter for SourceQueue[CurrentTrackIndex] and calls Save, so
        /// CurrentTrackIndex must point at a valid source. Join mode prepares every media source
        /// and builds one joined source per group; otherwise only the current track is opened. Any
        /// exception is only logged, leaving the source's state as it was.
        /// </summary>
        public override void ConvertTrack()
        {
            try
            {
                _logger.Info("ConvertTrack function begin");

                var preset = LoadPreset();
                var videoCodecPreset = LoadCodecPreset(_youTubeSettings);
                List<object> newTracks = null;

                bool isAutoCrop = false;
                // AutoCropAsync reports through isAutoCrop whether cropping applies. In join mode
                // that causes the join queue and its formats to be rebuilt before the joins are
                // made.
                if (_options.AutoCropEnabled)
                {
                    AutoCropAsync(ref isAutoCrop);
                }

                MediaSource source;

                if (JoinSettings.Join && TrackCount > 1)
                {
                    newTracks = PrepareMediaSources();
                    if (isAutoCrop)
                    {
                        _sizeInBytes = CreateYoutubeJoinSourceQueue();
                        if (State == OperationState.Canceled)
                        {
                            State = OperationState.Stopped;
                            Close();
                            return;
                        }
                        StateChangedCall(0);
                    }
                    InitVisualizations(SourceQueue[0].VideoFormat);

                    // Only grouped YoutubeConvertSource entries get a joined media source. Split
                    // parts of long tracks fall back to their own track's source later.
                    for (int i = 0; i < SourceQueue.Count; i++)
                    {
                        if (SourceQueue[i] is YoutubeConvertSource && (SourceQueue[i] as YoutubeConvertSource).FirstIndexInJoin >= 0 && (SourceQueue[i] as YoutubeConvertSource).LastIndexInJoin >= 0)
                        {
                            SourceQueue[i].MediaSourceJoin = CreateJoin(SourceQueue[i].VideoFormat, (SourceQueue[i] as YoutubeConvertSource).FirstIndexInJoin, (SourceQueue[i] as YoutubeConvertSource).LastIndexInJoin);
                        }
                    }
                }
                else
                {
                    newTracks = new List<object>();
                    newTracks.Add(OpenEditedSource(SourceQueue[CurrentTrackIndex].Track, preset));

                    // An audio track shown with a non-image visualisation has its stream-32
                    // visualisation set up for this source's output video format.
                    if (SourceQueue[CurrentTrackIndex].Track is AudioTrack
                        && (SourceQueue[CurrentTrackIndex].Track as AudioTrack).IsImageVisualization == false)
                    {
                        TransformVisualisation2 visualization = ((SourceQueue[CurrentTrackIndex].Track as AudioTrack).MediaSource as MediaSourceStreams).GetTrackTransform(32, 0);
                        if (visualization != null)
                        {
                            visualization.Init(SourceQueue[CurrentTrackIndex].VideoFormat, 0, (SourceQueue[CurrentTrackIndex].Track as AudioTrack).VisualisationPreset);
                        }
                    }
                }

                // The free-space check uses the whole-batch size estimate. On failure the timer
                // stops, delete intervals are restored, the URL media sources and the converter
                // are closed, and the run ends in NoSpaceOnTargetDisk.
                if (!TempFolderManager.CheckFreeSpace((long) _sizeInBytes, OutputFolder))
                {
                    State = OperationState.ConversionError;
                    Error = ErrorType.NoSpaceOnTargetDisk;
                    _timer.Stop();
                    RestoreTransformDeleteIntervals();
                    CloseURLTrackMediaSources();
                    _converter.Close();
                    return;
                }

                CalculateAcceleration(SourceQueue[CurrentTrackIndex], newTracks);

                // A cancel that comes in during the steps above stops the run here, before Save
                // starts.
                if (State == OperationState.Canceled)
                {
                    State = OperationState.Stopped;
                    Close();
                    return;
                }

                _converter.SetFileFormat(SourceQueue[CurrentTrackIndex].FormatFile);
                _logger.Info("FileFormat: " + SourceQueue[CurrentTrackIndex].FormatFile.FormatBSTR);

                if (SourceQueue[CurrentTrackIndex].AudioFormat != null)
                {
                    _converter.SetTrackFormat(32, 0, SourceQueue[CurrentTrackIndex].AudioFormat);
                    OutputPropertiesCalcBase.TraceWriteFormatAudio(SourceQueue[CurrentTrackIndex].AudioFormat);
                }

                // In join mode Tracks.IndexOf maps the current source's track to its entry in
                // newTracks; outside it newTracks holds the one opened source.
                SetResizeToStreams(newTracks[JoinSettings.Join && TrackCount > 1 ? Tracks.IndexOf(SourceQueue[CurrentTrackIndex].Track) : 0] as MediaSourceStreams,
                    preset.Video.FrameRect.Stretch, SourceQueue[CurrentTrackIndex].VideoFormat.Width,
                    SourceQueue[CurrentTrackIndex].VideoFormat.Height, 1, 1,
                    RotatedCrop(SourceQueue[CurrentTrackIndex].Track as VideoTrack));

                // A joined group is converted from its joined media source. Everything else is
                // converted from its own track's opened source.
                if (JoinSettings.Join && TrackCount > 1 && SourceQueue[CurrentTrackIndex].MediaSourceJoin != null)
                {
                    source = SourceQueue[CurrentTrackIndex].MediaSourceJoin as MediaSource;
                }
                else
                {
                    source = newTracks[JoinSettings.Join && TrackCount > 1 ? Tracks.IndexOf(SourceQueue[CurrentTrackIndex].Track) : 0] as MediaSource;
                }

                // The part's DeleteInterval is applied to the chosen source, so only that part's
                // time window is encoded. Only file sources and sync readers take the interval.
                if (SourceQueue[CurrentTrackIndex].DelInterval != null)
                {
                    _logger.Info("SetDeleteInterval, undo count = " + SourceQueue[CurrentTrackIndex].DelInterval.UndoCount());
                    if (source is MediaSourceFile)
                    {
                        (source as MediaSourceFile).SetDeleteInterval(SourceQueue[CurrentTrackIndex].DelInterval);
                    }
                    else if (source is MediaSourceSyncReader)
                    {
                        (source as MediaSourceSyncReader).SetDeleteInterval(SourceQueue[CurrentTrackIndex].DelInterval);
                    }
                }

                _converter.SetSource(source);

                if (SourceQueue[CurrentTrackIndex].VideoFormat != null)
                {
                    _converter.SetTrackFormat(16, 0, SourceQueue[CurrentTrackIndex].VideoFormat);
                    OutputPropertiesCalcBase.TraceWriteFormatVideo(SourceQueue[CurrentTrackIndex].VideoFormat);
                }

                // Save returns 0 on success, and an exception counts as result 1. On success the
                // source stays Converting, and CheckConvertStatus later decides whether it worked
                // by checking that the output file exists.
                int convertResult = 0;
                _converter.SetTempDirectory(_options.TempFolder);
                if (convertResult != 1)
                {
                    try
                    {
                        convertResult = _converter.Save(SourceQueue[CurrentTrackIndex].OutputPath);
                        _converter.Close();
                        _logger.Info("Converter.Save returns " + convertResult);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error("Converter.Save Exception: " + exception.ToString());
                        convertResult = 1;
                    }
                }

                if (convertResult != 0)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.ConversionError;
                    CheckConvertErrors();
                    ConvertFinishedCall(CurrentTrackIndex);
                }
                else
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                    StateChangedCall(CurrentTrackIndex);
                    ConversionTechnologyChangedCall(CurrentTrackIndex);
                }

                _logger.Info("ConvertTrack function end");
            }
            catch (Exception e)
            {
                _logger.Error("Converter.ConvertTrack Exception : " + e);
            }
        }

        /// <summary>
        /// Only a running conversion can pause. If the converter cannot pause now, State still
        /// shows Paused but _delayPause records that the pause is pending. Otherwise the timer and
        /// the converter stop, and the current source is marked Paused.
        /// </summary>
        public override void Pause()
        {
            if (State == OperationState.Converting)
            {
                State = OperationState.Paused;

                if (!CanPause)
                {
                    _delayPause = true;
                    return;
                }

                _timer.Stop();

                if ((0 <= CurrentTrackIndex) && CurrentTrackIndex < SourceQueue.Count)
                {
                    if (SourceQueue[CurrentTrackIndex].State == OperationState.Converting)
                    {
                        SourceQueue[CurrentTrackIndex].State = OperationState.Paused;
                        _converter.Pause();
                        StateChangedCall(CurrentTrackIndex);
                    }
                }
            }
        }

        /// <summary>
        /// A pending pause is simply dropped. A real pause resumes only when State is Paused and
        /// CanPause is true, restarting the timer and the current source.
        /// </summary>
        public override void Resume()
        {
            if (_delayPause)
            {
                _delayPause = false;
                State = OperationState.Converting;
            }
            else
            {
                if (State != OperationState.Paused)
                {
                    return;
                }

                if (CanPause)
                { 
                    State = OperationState.Converting;
                    _timer.Start();

                    if ((0 <= CurrentTrackIndex) && CurrentTrackIndex < SourceQueue.Count)
                    {
                        if (SourceQueue[CurrentTrackIndex].State == OperationState.Paused)
                        {
                            SourceQueue[CurrentTrackIndex].State = OperationState.Converting;
                            _converter.Resume();
                            StateChangedCall(CurrentTrackIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While converting or paused, the converter is cancelled and the current source is marked
        /// Stopped. The timer is restarted if it was paused, because the polling step is what
        /// deletes the partial file and closes. In any other state the converter stops and closes
        /// at once.
        /// </summary>
        public override void Cancel()
        {
            _logger.Info("Cancel function begin");

            if (State == OperationState.Converting || State == OperationState.Paused)
            {
                _logger.Info("Cancel");
                _converter.Cancel();
                if (CurrentTrackIndex != -1)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Stopped;
                    ConvertFinishedCall(CurrentTrackIndex);
                }

                if (State == OperationState.Paused)
                {
                    _timer.Start();
                }

                State = OperationState.Canceled;
            }
            else
            {
                State = OperationState.Stopped;
                Close();
            }

            _logger.Info("Cancel function end");
        }

        #endregion Methods

        /// <summary>
        /// Read on every polling step. If reading the converter's progress throws, 0 is returned,
        /// which the polling step treats as still running rather than idle.
        /// </summary>
        public override int ConvertProgress
        {
            get
            {
                try
                {
                    return _converter.Progress;
                }
                catch (Exception e)
                {
                    _logger.InfoException("ConvertProgress get property", e);
                    return 0;
                }
            }
        }

        private partial class YoutubeConvertSource : ConvertSource
        {
            /// <summary>
            /// -1 marks a source that is not a join group; ConvertTrack builds a joined source only
            /// when both indexes are 0 or more.
            /// </summary>
            public YoutubeConvertSource()
            {
                FirstIndexInJoin = -1;
                LastIndexInJoin = -1;
            }
        }
    }
}
