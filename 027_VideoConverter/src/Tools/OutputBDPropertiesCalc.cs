/*
 * Works out the Blu-ray output formats, quality and summary text for the tracks being converted.
 * CalculateProperties waits on a timer while any URL track is still parsing, fills track
 * properties, then runs the calculation directly or, above MaxSyncTracksCount tracks, on the
 * background worker wired in the constructor. The worker body collects per-title input formats and
 * passes them to the static OutputBDProperties, which asks BDBitrateCalc to fit them onto the
 * disc. It then writes the results back to the tracks or the join settings. PropertiesString is
 * the shared output: a placeholder while calculating, then the final video, audio and duration
 * line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using BDWriter;
using Common;
using Common.Presets;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using WelroTo;
using NLog;
using Toggling;

namespace VideoConverter.Tools
{
    public class OutputBDPropertiesCalc : OutputPropertiesCalcBase
    {
        /// <summary>
        /// The worker's events are hooked once here; later calls only start or cancel it.
        /// </summary>
        public OutputBDPropertiesCalc(BDSettings convertProperties, List<Track> tracks, IOptions options)
            : base(convertProperties, tracks, options.UseCUDA)
        {
            _calculator.DoWork += CalculateProperties;
            _calculator.RunWorkerCompleted += CalculateCompleted;
            _BDSettings = convertProperties;
            _options = options;
        }

        /// <summary>
        /// Returns the current properties text and sets async when a deferred or background
        /// calculation will replace it later.
        /// </summary>
        public string CalculateProperties(out bool async)
        {
            async = false;

            ClearOutputProperties();

            // While any URL parser is unfinished no result can be computed, so the placeholder is
            // shown and CalcTimerTick retries once every parser has completed.
            if (IsCalculating())
            {
                SetTimer();
                SetCalculatingString();
                async = true;
                return PropertiesString;
            }

            // A run already in progress is cancelled and retried by timer, since a busy background
            // worker cannot be started a second time.
            if (_calculator.IsBusy)
            {
                CancelCalculation();
                SetTimer();
                SetCalculatingString();
                async = true;
                return PropertiesString;
            }

            // Under the toggle, each child video track of a playlist is filled, and a playlist
            // without VideoTracks is skipped. Other URL tracks fill themselves, and remaining
            // tracks are left unchanged.
            foreach (var track in _tracks)
            {
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    var playlist = track as URLPlayListTrack;
                    if (playlist != null)
                    {
                        if (playlist.VideoTracks == null)
                            continue;

                        foreach (var trackItem in playlist.VideoTracks)
                            trackItem.FillProperties(_convertProperties);

                        continue;
                    }
                }

                var urlTrack = track as URLTrack;
                if (urlTrack != null)
                    urlTrack.FillProperties(_convertProperties);
            }

            // Only lists longer than MaxSyncTracksCount go to the background; smaller ones are
            // computed on the calling thread before returning.
            if (_tracks.Count > MaxSyncTracksCount)
            {
                _calculator.RunWorkerAsync();
                async = true;
                SetCalculatingString();

                return PropertiesString;
            }

            CalculateProperties(null, null);

            return PropertiesString;
        }

        /// <summary>
        /// Worker body, also called directly with null arguments. IsBusy is true only on the
        /// background path, so culture and priority are set just for worker runs, keeping formatted
        /// text in the configured language.
        /// </summary>
        void CalculateProperties(object sender, DoWorkEventArgs e)
        {
            if (_calculator.IsBusy)
            {
                Thread.CurrentThread.CurrentCulture = _options.CultureInfo;
                Thread.CurrentThread.CurrentUICulture = _options.CultureInfo;
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
            }

            Preset preset = _convertProperties.LoadPreset();
            List<FormatCodecAudio> audioFormats;
            List<FormatCodecVideo> videoFormats;
            List<TimeSpan> durations;
            FillInputProperties(out videoFormats, out audioFormats, out durations);

            List<FormatCodecAudio> outAudioFormats;
            List<FormatCodecVideo> outVideoFormats;

            // Quality is stored on the settings; with JoinSettings.Join the inputs collapse into
            // one title, so the output lists hold a single entry.
            _BDSettings.Quality = OutputBDProperties(_BDSettings, audioFormats, videoFormats, out outAudioFormats, out outVideoFormats, durations, _options.UseCUDA, JoinSettings.Join);
            int outIndex = 0;

            // Joined output is shared, so only the join settings receive it.
            if (JoinSettings.Join)
            {
                JoinSettings.Instance.OutputAudioFormat = outAudioFormats[0];
                JoinSettings.Instance.OutputVideoFormat = outVideoFormats[0];
            }
            else
                for (int i = 0; i < _tracks.Count; i++)
                {
                    // The output lists hold one entry per flattened title, so every playlist entry
                    // takes the next index in order.
                    if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                    {
                        var playlist = _tracks[i] as URLPlayListTrack;
                        if (playlist != null && playlist.VideoTracks != null)
                        {
                            foreach (var track in playlist.VideoTracks)
                            {
                                track.OutputAudioFormat = outAudioFormats[outIndex];
                                track.OutputVideoFormat = outVideoFormats[outIndex];
                                outIndex++;
                            }
                        }
                        else
                        {
                            // A playlist with no VideoTracks still takes one output slot, matching
                            // the order FillInputProperties used.
                            _tracks[i].OutputAudioFormat = outAudioFormats[outIndex];
                            _tracks[i].OutputVideoFormat = outVideoFormats[outIndex];
                            outIndex++;
                        }
                        continue;
                    }
                    // Without the toggle each track is one title, so the track index and output
                    // index are the same.
                    _tracks[i].OutputAudioFormat = outAudioFormats[i];
                    _tracks[i].OutputVideoFormat = outVideoFormats[i];
                }

            FormatCodecAudio joinedAudio = null;
            if (JoinSettings.Join || _tracks.Count == 1)
            {
                // A time base numerator of zero or less is replaced by a 1/25 time base before the
                // text is built.
                if (outVideoFormats[0].TimeBaseNum <= 0)
                {
                    outVideoFormats[0].TimeBaseDen = 25;
                    outVideoFormats[0].TimeBaseNum = 1;
                }

                VideoProperties = VideoPropsString(outVideoFormats[0], VideoPropType.Real);
                // The audio text is built from the first input audio format together with the
                // preset.
                AudioProperties = OutputAudioProperties(preset, audioFormats[0], AudioPropType.Full, out joinedAudio);
            }
            else
            {
                // With several separate titles the summary describes the menu video instead: a
                // 100x100, 16:9, libx264 frame whose bitrate spreads the disc capacity over the
                // total duration, capped at MaxVideoBitrate.
                VideoProperties = "";
                FormatCodecVideo menuVideoFormat = new FormatCodecVideo();
                switch (_BDSettings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        menuVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                          (int)((BDSettings.StandardBDSize / SizeEstimator.TotalDuration.TotalSeconds) / 1024d * 8) * 1000);
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        menuVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                          (int)((BDSettings.DoubleLayerBDSize / SizeEstimator.TotalDuration.TotalSeconds) / 1024d * 8 * 1000));
                        break;
                }

                menuVideoFormat.InitByFrameAspect(100, 100, 16, 9);
                menuVideoFormat.CodecBSTR = "libx264";
                VideoProperties = VideoPropsString(menuVideoFormat, VideoPropType.ThumbFrameSize);
                AudioProperties = MiroVia.WndLblOriginalChannels;
            }

            PropertiesString = VideoProperties + " — " + AudioProperties + " — " + TimeSpanToStringConverter.Convert(SizeEstimator.TotalDuration);
            // The settings' calculating flag is cleared only after PropertiesString holds the
            // final text.
            _BDSettings.IsCalculatingConvertSettings = false;
        }

        private void CalculateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Listeners are told of completion only for runs that were neither cancelled nor
            // stopped by the user; the user-cancel flag is then reset so the next run reports
            // normally.
            if (CalculationFinished != null && !e.Cancelled && !_calculator.CancellationPending && !_userCancel)
                CalculationFinished();
            if (_userCancel)
                _userCancel = false;
        }

        /// <summary>
        /// Builds three parallel lists with one entry per title, in the order the output loop uses.
        /// Under the toggle each playlist child counts as a title. A playlist without VideoTracks,
        /// and any playlist when the toggle is off, counts as a single title.
        /// </summary>
        private void FillInputProperties(out List<FormatCodecVideo> videoFormats, out List<FormatCodecAudio> audioFormats, out List<TimeSpan> durations)
        {
            videoFormats = new List<FormatCodecVideo>();
            audioFormats = new List<FormatCodecAudio>();
            durations = new List<TimeSpan>();

            foreach (var track in _tracks)
            {
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    var playlist = track as URLPlayListTrack;
                    if (playlist != null && playlist.VideoTracks != null)
                    {
                        foreach (var track1 in playlist.VideoTracks)
                        {
                            audioFormats.Add(track1.AudioFormat);
                            FormatCodecVideo format = track1.VideoFormatWithAspect.CreateCopy();
                            videoFormats.Add(format);
                            durations.Add(track1.Duration);
                        }
                        continue;
                    }

                    audioFormats.Add(track.AudioFormat);
                    FormatCodecVideo format1 = track.VideoFormatWithAspect.CreateCopy();
                    videoFormats.Add(format1);
                    durations.Add(track.Duration);
                    continue;
                }

                audioFormats.Add(track.AudioFormat);
                FormatCodecVideo format2 = track.VideoFormatWithAspect.CreateCopy();
                videoFormats.Add(format2);
                durations.Add(track.Duration);
            }
        }

        /// <summary>
        /// Placeholder text while results are pending. A single track shows only the calculating
        /// message; several tracks show the menu video line, an AC3 audio label and the total
        /// duration.
        /// </summary>
        private void SetCalculatingString()
        {
            VideoProperties = AudioProperties = QuavaLia.CalculatingFormatProperties;

            if (_tracks.Count == 1)
            {
                PropertiesString = QuavaLia.CalculatingFormatProperties;
                return;
            }

            FormatCodecVideo menuVideoFormat = new FormatCodecVideo();
            switch (_BDSettings.DiscSize)
            {
                case DiscSettings.DiscSizes.BDStandard:
                    // Example: 1,024,000 bytes of disc per second of duration gives 1000 per
                    // 1024-byte unit, times 8 and times 1000 gives 8,000,000, which is then
                    // limited by MaxVideoBitrate.
                    menuVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                                                       (int)((BDSettings.StandardBDSize / SizeEstimator.TotalDuration.TotalSeconds) / 1024d * 8 * 1000));
                    break;
                case DiscSettings.DiscSizes.BDDoubleLayer:
                    menuVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                       (int)((BDSettings.DoubleLayerBDSize / SizeEstimator.TotalDuration.TotalSeconds) / 1024d * 8 * 1000));
                    break;
            }
            menuVideoFormat.InitByFrameAspect(100, 100, 16, 9);
            menuVideoFormat.CodecBSTR = "libx264";
            PropertiesString = VideoPropsString(menuVideoFormat, VideoPropType.ThumbFrameSize | VideoPropType.Codec);

            PropertiesString += " — ";

            AudioProperties = MiroVia.WndLblOriginalChannels;
            // When the original-channels label has no sample rate, 48 kHz is inserted, giving
            // "AC3, 48 kHz, " followed by the label.
            if (AudioProperties != QuavaLia.NoAudio)
            {
                if (AudioProperties.Contains("kHz"))
                {
                    PropertiesString += "AC3, " + AudioProperties;
                }
                else
                {
                    PropertiesString += "AC3, 48 kHz, " + AudioProperties;
                }
            }
            else
                PropertiesString += AudioProperties;

            PropertiesString += " — " + TimeSpanToStringConverter.Convert(SizeEstimator.TotalDuration);
        }

        /// <summary>
        /// Polls until every URL track's parser reports completion; a track with no parser does not
        /// block. It then stops the timer, recomputes and signals listeners.
        /// </summary>
        protected override void CalcTimerTick(object sender, EventArgs e)
        {
            foreach (var track in _tracks)
            {
                if (track is URLTrack && (track as URLTrack).Parser?.IsCompleted == false)
                    return;
            }
            _calcTimer.Stop();
            bool async;
            PropertiesString = CalculateProperties(out async);
            if (CalculationFinished != null)
                CalculationFinished();
        }

        /// <summary>
        /// Fits the titles onto the chosen disc with BDBitrateCalc and returns its quality. The
        /// audio output holds one entry per title given to the calculator, and the video output one
        /// per movie the calculator reports. Failures from AddTitle and CalcBitrates are only
        /// logged.
        /// </summary>
        public static BDQualityType OutputBDProperties(IBDSettings cProps, List<FormatCodecAudio> audioFormats, List<FormatCodecVideo> videoFormats,
            out List<FormatCodecAudio> outputAudioFormats, out List<FormatCodecVideo> outputVideoFormats, List<TimeSpan> durations, bool useCuda, bool join = false)
        {
            _logger.Debug("Start BD calc: " + DateTime.Now.TimeOfDay);

            outputAudioFormats = new List<FormatCodecAudio>();
            outputVideoFormats = new List<FormatCodecVideo>();

            // Calculate maximum disk size in bytes
            double diskSize = 0;
            switch (cProps.DiscSize)
            {
                case DiscSettings.DiscSizes.BDStandard:
                    // Dividing by 1.02 keeps about 2% of capacity in reserve: a capacity of
                    // 102,000,000 bytes allows 100,000,000. Disc sizes other than these two leave
                    // the size at zero.
                    diskSize = BDSettings.StandardBDSize / 1.02;
                    break;
                case DiscSettings.DiscSizes.BDDoubleLayer:
                    diskSize = BDSettings.DoubleLayerBDSize / 1.02;
                    break;
            }


            BDBitrateCalc bitrateCalc = new BDBitrateCalc
            {
                ChapterPeriod = BDSettings.MenuChapterPeriod,
                MenuFormatCodecVideo = { Bitrate = DiscSettings.MenuVideoBitrate }
            };

            // Only animated menus add menu playback time for the calculator to budget.
            if (cProps.MenuType == BDMenuType.AnimatedMenu)
                bitrateCalc.MenuDuration = TimeSpanToMicroSecsConverter.Convert(BDSettings.MenuPageDuration);

            bitrateCalc.DiskSize = (long)diskSize;

            Preset preset = cProps.LoadPreset();
            List<FormatCodecAudio> bdAudioFormats = audioFormats;
            List<FormatCodecVideo> bdVideoFormats = videoFormats;
            List<TimeSpan> bdDurations = durations;

            // Joining several inputs yields one title with the summed duration, the largest frame
            // by width and then height, and the first non-null audio. Example: 1280x720, 1920x800
            // and 1920x1080 pick the third.
            if (videoFormats.Count > 1 & join)
            {
                var totalDuraion = TimeSpan.Zero;
                int largestFormatIndex = 0;
                int audioIndex = 0;
                for (int i = 0; i < videoFormats.Count; i++)
                {
                    totalDuraion += durations[i];
                    if (videoFormats[i] != null)
                        if (videoFormats[i].Width > videoFormats[largestFormatIndex].Width)
                            largestFormatIndex = i;
                        else if (videoFormats[i].Width == videoFormats[largestFormatIndex].Width &&
                                 videoFormats[i].Height > videoFormats[largestFormatIndex].Height)
                            largestFormatIndex = i;
                    // audioIndex moves only while the chosen entry is null, so it settles on the
                    // first non-null audio.
                    if (audioFormats[i] != null && audioFormats[audioIndex] == null)
                        audioIndex = i;
                }
                bdAudioFormats = new List<FormatCodecAudio> { audioFormats[audioIndex] };
                bdVideoFormats = new List<FormatCodecVideo> { videoFormats[largestFormatIndex] };
                bdDurations = new List<TimeSpan> { totalDuraion };
            }

            for (int i = 0; i < bdVideoFormats.Count; i++)
            {
                int videoBitrate = bdVideoFormats[i].Bitrate;
                // A missing source bitrate is estimated from the preset, the frame size and the
                // frame rate.
                if (videoBitrate <= 0)
                    videoBitrate = OutputVideoBitrate(preset, bdVideoFormats[i].Width, bdVideoFormats[i].Height, bdVideoFormats[i].FrameRate, useCuda);

                FormatCodecAudio audioFormat = OutputFormatAudio(preset, bdAudioFormats[i]);
                outputAudioFormats.Add(audioFormat);

                // Titles without audio pass an audio bitrate of zero.
                int audioBitrate = 0;
                if (audioFormat != null)
                    audioBitrate = audioFormat.Bitrate;

                BDState res = bitrateCalc.AddTitle(TimeSpanToMicroSecsConverter.Convert(bdDurations[i]), videoBitrate, audioBitrate,
                    bdVideoFormats[i].Width, bdVideoFormats[i].Height, bdVideoFormats[i].TimeBaseNum, bdVideoFormats[i].TimeBaseDen,
                    bdVideoFormats[i].AspectX, bdVideoFormats[i].AspectY);
                _logger.Debug("AudioBitrate " + audioBitrate);
                _logger.Debug("Duration in microsec" + TimeSpanToMicroSecsConverter.Convert(bdDurations[i]));
                // A failed AddTitle is logged only, and the loop continues with the next title.
                if (res != BDState.Success)
                    _logger.Debug("bitrateCalc.AddTitle error: " + res);
            }

            BDState calcResult = bitrateCalc.CalcBitrates(cProps.MenuType);
            if (calcResult != BDState.Success)
                _logger.Debug("bitrateCalc.CalcBitrates error: " + calcResult);

            int bitrate,width,height,num,den;
            int aspx, aspy;
            // Each movie's output video is rebuilt from the calculator as H.264 in YUV 4:2:0,
            // taking its bitrate, frame size, aspect and time base.
            for (int i = 0; i < bitrateCalc.MovieCount; i++)
            {
                bitrateCalc.GetTrackFormat(i, out bitrate, out width, out height, out aspx, out aspy, out num, out den);
                FormatCodecVideo format = new FormatCodecVideo();
                format.CodecBSTR = "libx264";
                format.Bitrate = bitrate;
                format.TimeBaseNum = num;
                format.TimeBaseDen = den;
                format.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;
                format.InitByFrameAspect(width, height, aspx, aspy);

                _logger.Debug("VideoBitrate " + bitrate);

                outputVideoFormats.Add(format);
            }

            _logger.Debug("End BD calc: " + DateTime.Now.TimeOfDay);

            return bitrateCalc.Quality;
        }

        /// <summary>
        /// Single-title wrapper. A null video format leaves its list empty and gives a null output;
        /// a null audio format is kept beside a video so the lists stay aligned.
        /// </summary>
        public static BDQualityType OutputBDProperties(IBDSettings cProps, FormatCodecAudio audioFormat, FormatCodecVideo videoFormat,
            out FormatCodecAudio outputAudioFormat, out FormatCodecVideo outputVideoFormat, TimeSpan duration, bool useCuda)
        {
            List<FormatCodecAudio> audioFormats = new List<FormatCodecAudio>();
            List<FormatCodecVideo> videoFormats = new List<FormatCodecVideo>();
            if (audioFormat != null || videoFormat != null)
                audioFormats.Add(audioFormat);
            if (videoFormat != null)
                videoFormats.Add(videoFormat);
            List<TimeSpan> durations = new List<TimeSpan>{ duration };

            // The input lists are bound to the parameters before the out parameters are assigned,
            // so reusing the same variables as out targets only replaces them with the results.
            var quality = OutputBDProperties(cProps, audioFormats, videoFormats, out audioFormats, out videoFormats, durations, useCuda);

            outputAudioFormat = audioFormats.Count > 0 ? audioFormats[0] : null;
            outputVideoFormat = videoFormats.Count > 0 ? videoFormats[0] : null;

            return quality;
        }

        /// <summary>
        /// Reports whether any URL track, or any playlist when the toggle is on, has a parser whose
        /// IsCompleted is false; a null parser or a completed one does not count.
        /// </summary>
        private bool IsCalculating()
        {
            bool calulating = false;
            foreach (Track track in _tracks)
            {
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    var playlist = track as URLPlayListTrack;
                    if (playlist != null)
                    {
                        var isCompleted = playlist.Parser?.IsCompleted;
                        if (isCompleted.HasValue)
                        {
                            var value = isCompleted;
                            // The negation turns IsCompleted false into true, which ends the scan.
                            bool? nullable = value.HasValue ? !value.GetValueOrDefault() : (bool?)null;
                            if (nullable.Value)
                            {
                                calulating = true;
                                break;
                            }
                        }
                    }
                }

                if (track is URLTrack)
                {
                    var isCompleted = (track as URLTrack).Parser?.IsCompleted;
                    if (isCompleted.HasValue)
                    {
                        var value = isCompleted;
                        bool? nullable = value.HasValue ? !value.GetValueOrDefault() : (bool?)null;
                        if (nullable.Value)
                        {
                            calulating = true;
                            break;
                        }
                    }
                }
            }

            return calulating;
        }

        /// <summary>
        /// The same settings object passed to the base, kept with its BD type for DiscSize, Quality
        /// and the calculating flag.
        /// </summary>
        private readonly BDSettings _BDSettings;
        private readonly IOptions _options;

        static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
