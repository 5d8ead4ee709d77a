/*
 * Works out the output video and audio formats for a Blu-ray conversion and builds the one-line
 * summary shown for it. CalculateProperties either runs the work directly or hands it to the
 * _calculator background worker when there are more than MaxSyncTracksCount tracks. While any URL
 * track is still being parsed, it shows a "calculating" string and starts a timer, and
 * CalcTimerTick calls it again once every parser has finished. The static OutputBDProperties feeds
 * each title's duration and bitrates into BDBitrateCalc, which fits them to the disc size and
 * returns per-movie formats and an overall quality. When the playlist toggle is on, playlists are
 * flattened into their child tracks, and the input and output lists must be flattened the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using BDWriter;
using Common;
using WelroTo;
using ConverterCommon;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using Common.Presets;
using NLog;
using Toggling;
using VideoConverter;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.Tools
{
    public partial class OutputBDPropertiesCalc : OutputPropertiesCalcBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Hooks the worker to the private CalculateProperties overload and its completion handler,
        /// so the async path runs the same body as the synchronous one; the CUDA setting goes to
        /// the base.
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
        /// Рассчитывает выходные параметры конвертации.
        /// Может быть как синхронно, так и асинхронно
        /// </summary>
        /// <param name="async">в случае асинхронной работы принимает значение true</param>
        /// <returns>возвращает строку - выходные параметры конвертации</returns>
        public string CalculateProperties(out bool @async)
        {
            // The caller relies on this flag to know whether PropertiesString is final or a
            // "calculating" string that CalculationFinished will replace later.
            @async = false;
            ClearOutputProperties();
            // проверяем не крутится ли уже наш дополнительный поток
            if (IsCalculating())
            {
                // Some URL tracks are still being parsed, so their formats are not known yet. The
                // timer keeps polling in CalcTimerTick and starts the real calculation once
                // parsing ends.
                SetTimer();
                SetCalculatingString();
                @async = true;
                return PropertiesString;
            }
            if (_calculator.IsBusy)
            {
                // A previous run is still going on the worker, so it is cancelled and the
                // recalculation is left to the timer instead of starting a second run on a busy
                // worker.
                CancelCalculation();
                SetTimer();
                SetCalculatingString();
                @async = true;
                return PropertiesString;
            }

            // заполняем параметры входных потоков
            foreach (Track track in _tracks)
            {
                // With the toggle on, a playlist's own entry gets no settings; each child video
                // track gets them instead, matching the flattening in FillInputProperties.
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    if (track is URLPlayListTrack playListTrack)
                    {
                        // Для видеоплейлиста применяем настройки к каждому из треку плейлиста
                        if (playListTrack.VideoTracks != null)
                        {
                            foreach (URLTrack t in playListTrack.VideoTracks)
                            {
                                t.FillProperties(_convertProperties);
                            }
                        }
                        continue;
                    }
                }

                if (track is URLTrack urlTrack)
                {
                    urlTrack.FillProperties(_convertProperties);
                }
            }
            // Large track lists go to the worker so the caller is not blocked. The worker runs the
            // private overload, and the completion handler raises CalculationFinished.
            if (_tracks.Count > MaxSyncTracksCount)
            {
                _calculator.RunWorkerAsync();
                @async = true;
                SetCalculatingString();
                return PropertiesString;
            }

            //Синхронная работа
            CalculateProperties(null, null);
            // The direct call has already set PropertiesString, so this value is final and @async
            // stays false.
            return PropertiesString;
        }

        /// <summary>
        /// Shared body for the synchronous call and the worker. When not joining, the output lists
        /// hold one entry per track, or one per child for playlists.
        /// </summary>
        private void CalculateProperties(object sender, DoWorkEventArgs e)
        {
            // IsBusy is true only while the worker thread runs this body, so culture and priority
            // change only on that thread. The culture is needed so that the strings built below
            // follow the options' culture rather than the thread's default.
            if (_calculator.IsBusy)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = _options.CultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = _options.CultureInfo;
                System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Highest;
            }

            // The preset is loaded once here and used only for the audio summary;
            // OutputBDProperties loads its own copy.
            Preset preset = _convertProperties.LoadPreset();
            List<FormatCodecAudio> inputAudio; 
            List<FormatCodecVideo> inputVideo;
            List<TimeSpan> inputDuration;
            // Builds three parallel lists, one entry per track or per playlist child. The
            // assignment loop below walks the tracks in the same order with index k, so both
            // places must flatten tracks the same way.
            FillInputProperties(out inputVideo, out inputAudio, out inputDuration);

            List<FormatCodecAudio> outputAudioFormats;
            List<FormatCodecVideo> outputVideoFormats;

            // With Join set, the static method collapses all inputs into one title, so each output
            // list then has a single entry.
            _BDSettings.Quality = OutputBDProperties(_BDSettings, inputAudio, inputVideo, out outputAudioFormats, out outputVideoFormats, inputDuration, _options.UseCUDA, JoinSettings.Join);

            if (JoinSettings.Join)
            {
                // A joined conversion yields one output format, which is stored on the shared join
                // settings instead of on each track.
                JoinSettings.Instance.OutputAudioFormat = outputAudioFormats[0];
                JoinSettings.Instance.OutputVideoFormat = outputVideoFormats[0];
            }
            else
            {
                // k counts flattened entries. For example, tracks [A, playlist(B, C), D] use
                // output indexes A→0, B→1, C→2 and D→3, because the playlist's own entry takes no
                // index.
                int k = 0;
                for (int i = 0; i < _tracks.Count; i++)
                {
                    // Для видеоплейлистов необходимо установить выходные параметры аудио и видео для каждого из треков
                    if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                    {
                        URLPlayListTrack playListTrack = _tracks[i] as URLPlayListTrack;
                        // For a playlist each child track gets its own entry from the output
                        // lists.
                        if (playListTrack?.VideoTracks != null)
                        {
                            foreach (URLTrack t in playListTrack.VideoTracks)
                            {
                                t.OutputAudioFormat = outputAudioFormats[k];
                                t.OutputVideoFormat = outputVideoFormats[k++];
                            }
                        }
                        else
                        {
                            _tracks[i].OutputAudioFormat = outputAudioFormats[k];
                            _tracks[i].OutputVideoFormat = outputVideoFormats[k++];
                        }
                    }
                    else
                    {
                        _tracks[i].OutputAudioFormat = outputAudioFormats[k];
                        _tracks[i].OutputVideoFormat = outputVideoFormats[k++];
                    }
                }
            }

            FormatCodecAudio outAudio = null;
            // A single output format exists only when joining or when there is exactly one track,
            // so only then can a concrete bitrate, frame rate and audio description be shown.
            if (JoinSettings.Join || _tracks.Count == 1)
            {
                // A missing or non-positive time base is replaced with 1/25 so that
                // VideoPropsString gets a usable frame rate.
                if (outputVideoFormats[0].TimeBaseNum <= 0)
                {
                    outputVideoFormats[0].TimeBaseDen = 25;
                    outputVideoFormats[0].TimeBaseNum = 1;
                }

                VideoProperties = VideoPropsString(outputVideoFormats[0], VideoPropType.BitrateFramerate);
                AudioProperties = OutputAudioProperties(preset, inputAudio[0], AudioPropType.Kbps, ref outAudio);
            }
            else
            {                
                VideoProperties = "";
                FormatCodecVideo tmpVideoFormat = new FormatCodecVideo();
                switch (_BDSettings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        // Estimates a bitrate that spreads the disc over the total duration,
                        // capped at MaxVideoBitrate. For a size/seconds ratio of 6,944, the
                        // calculation is 6,944/1024×8 ≈ 54.25. The cast comes before the ×1000, so
                        // this gives 54 and then 54,000, a whole multiple of 1000, while the
                        // double-layer branch multiplies first and keeps 54,253.
                        tmpVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate, (int)(BDSettings.StandardBDSize / SizeEstimator.TotalDuration.TotalSeconds / 1024d * 8d) * 1000);
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        tmpVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate, (int)((BDSettings.DoubleLayerBDSize / SizeEstimator.TotalDuration.TotalSeconds / 1024d * 8d) * 1000));
                        break;
                }
                // The synthetic format only carries the estimated bitrate into the text, and the
                // Bitrate flag keeps the resolution out of the string.
                tmpVideoFormat.InitByFrameAspect(100, 100, 16, 9);
                tmpVideoFormat.CodecBSTR = "libx264";
                VideoProperties = VideoPropsString(tmpVideoFormat, VideoPropType.Bitrate);
                // With several unjoined tracks there is no single audio format, so a fixed label
                // is shown instead.
                AudioProperties = MiroVia.WndLblOriginalChannels;
            }

            // The summary has three parts: video, audio, and the total duration from
            // SizeEstimator.
            PropertiesString = VideoProperties + " — " + AudioProperties + " — " +
                               TimeSpanToStringConverter.Convert(SizeEstimator.TotalDuration, false);

            // Clears the busy flag on the settings only after PropertiesString has been written.
            _BDSettings.IsCalculatingConvertSettings = false;
        }

        private void CalculateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // CalculationFinished is raised only for a run that completed normally. A worker
            // cancellation or a user cancel suppresses it.
            if (CalculationFinished != null && !e.Cancelled && !_calculator.CancellationPending && !_userCancel)
            {
                CalculationFinished();
            }
            if (_userCancel)
            {
                // The user-cancel mark applies to one run only, so it is reset here and the next
                // completed run reports normally.
                _userCancel = false;
            }
        }

        /// <summary>
        /// Produces the parallel input lists used by the private CalculateProperties. When the
        /// toggle is on, each playlist adds one entry per child video track and none for itself.
        /// </summary>
        private void FillInputProperties(out List<FormatCodecVideo> videoFormats, out List<FormatCodecAudio> audioFormats, out List<TimeSpan> durations)
        {
            videoFormats = new List<FormatCodecVideo>();
            audioFormats = new List<FormatCodecAudio>();
            durations = new List<TimeSpan>();
            foreach (Track t in _tracks)
            {
                // Для плейлиста добавляем параметры каждого из треков
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
                {
                    URLPlayListTrack playListTrack = t as URLPlayListTrack;
                    if (playListTrack?.VideoTracks != null)
                    {
                        foreach (URLTrack vt in playListTrack.VideoTracks)
                        {
                            audioFormats.Add(vt.AudioFormat);
                            var vf = vt.VideoFormatWithAspect.CreateCopy();
                            videoFormats.Add(vf);
                            durations.Add(vt.Duration);
                        }
                        continue;
                    }
                }

                audioFormats.Add(t.AudioFormat);
                FormatCodecVideo videoFormat = t.VideoFormatWithAspect.CreateCopy();
                videoFormats.Add(videoFormat);
                durations.Add(t.Duration);
            }
        }

        private void SetCalculatingString()
        {
            VideoProperties = AudioProperties = QuavaLia.CalculatingFormatProperties;
            // A single track has no reliable estimate before parsing, so only the "calculating"
            // text is shown.
            if (_tracks.Count == 1)
            {
                PropertiesString = QuavaLia.CalculatingFormatProperties;
            }
            else
            {
                FormatCodecVideo tmpVideoFormat = new FormatCodecVideo();
                switch (_BDSettings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        tmpVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                            (int) ((BDSettings.StandardBDSize/SizeEstimator.TotalDuration.TotalSeconds/1024d*8d)*1000));
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        tmpVideoFormat.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                            (int) ((BDSettings.DoubleLayerBDSize/SizeEstimator.TotalDuration.TotalSeconds/1024d*8d)*
                                   1000));
                        break;
                }

                tmpVideoFormat.InitByFrameAspect(100, 100, 16, 9);
                tmpVideoFormat.CodecBSTR = "libx264";
                PropertiesString = VideoPropsString(tmpVideoFormat, VideoPropType.Resolution | VideoPropType.Bitrate);

                PropertiesString += " — ";
                AudioProperties = MiroVia.WndLblOriginalChannels;
                // Audio is described as AC3. "48 kHz" is inserted only when the label does not
                // already name a sample rate, and the no-audio label is shown as it is.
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
                } else
                {
                    PropertiesString += AudioProperties;
                }

                PropertiesString += " — " + TimeSpanToStringConverter.Convert(SizeEstimator.TotalDuration, false);
            }
        }

        protected override void CalcTimerTick(object sender, EventArgs e)
        {
            // Returns early while any URL track's parser is still running, which leaves the timer
            // running so the check repeats on the next tick.
            foreach (Track track in _tracks)
            {
                if (track is URLTrack && (track as URLTrack).Parser?.IsCompleted == false)
                {
                    return;
                }
            }
            // The timer is stopped before recalculating, so this path recalculates only once per
            // wait. CalculateProperties may start the timer again if parsing has restarted.
            _calcTimer.Stop();

            bool async;
            PropertiesString = CalculateProperties(out async);

            // Raised whether or not the recalculation just started went to the worker.
            if (CalculationFinished != null)
            {
                CalculationFinished();
            }
        }

        public static BDQualityType OutputBDProperties(
            IBDSettings cProps,
            List<FormatCodecAudio> audioFormats,
            List<FormatCodecVideo> videoFormats,
            out List<FormatCodecAudio> outputAudioFormats,
            out List<FormatCodecVideo> outputVideoFormats,
            List<TimeSpan> durations,
            bool useCuda,
            bool join = false)
        {
            _logger.Debug("Start BD calc: " + DateTime.Now.TimeOfDay);

            outputAudioFormats = new List<FormatCodecAudio>();
            outputVideoFormats = new List<FormatCodecVideo>();

            // Any disc size other than the two Blu-ray cases leaves diskSize at 0, and that 0 is
            // what the calculator receives.
            double diskSize = 0;
            switch (cProps.DiscSize)
            {
                case DiscSettings.DiscSizes.BDStandard:
                    diskSize = BDSettings.StandardBDSize / 1.02; // 1.02 - коэф-т для колебаний в расчётах
                    break;
                case DiscSettings.DiscSizes.BDDoubleLayer:
                    diskSize = BDSettings.DoubleLayerBDSize / 1.02; // 1.02 - коэф-т для колебаний в расчётах
                    break;
            }
            // The menu's chapter period, video bitrate and, for BDMV menus only, its duration are
            // given to the calculator, so they take their share of the disc space before the
            // titles do.
            BDBitrateCalc bitrateCalc = new BDBitrateCalc();
            bitrateCalc.ChapterPeriod = BDSettings.MenuChapterPeriod;
            bitrateCalc.MenuFormatCodecVideo.Bitrate = DiscSettings.MenuVideoBitrate;
            if (cProps.MenuType == BDMenuType.BDMV)
            {
                bitrateCalc.MenuDuration = TimeSpanToMicroSecsConverter.Convert(BDSettings.MenuPageDuration);
            }
            bitrateCalc.DiskSize = (long)diskSize;

            Preset preset = cProps.LoadPreset();

            List<FormatCodecAudio> joinAudio = audioFormats;
            List<FormatCodecVideo> joinVideo = videoFormats;
            List<TimeSpan> duration = durations;
            
            // Joining turns all inputs into one title: the durations are summed, the widest video
            // is used (ties go to the taller one), and the first non-null audio is used. For
            // example, widths and heights 1280×720, 1920×800 and 1920×1080 pick index 2.
            if (videoFormats.Count > 1 & join)
            {
                TimeSpan totalDuration = TimeSpan.Zero;
                int maxVideo = 0;
                int firstAudio = 0;

                for (int i = 0; i < videoFormats.Count; i++)
                {
                    totalDuration = totalDuration + durations[i];
                    if (videoFormats[i] != null)
                    {
                        if (videoFormats[i].Width > videoFormats[maxVideo].Width)
                            maxVideo = i;
                        else if (videoFormats[i].Width == videoFormats[maxVideo].Width && videoFormats[i].Height > videoFormats[maxVideo].Height)
                            maxVideo = i;
                    }
                    // firstAudio moves only while the entry it points at is null. For example,
                    // audio [null, X, Y] settles on index 1.
                    if (audioFormats[i] != null)
                    {
                        if (audioFormats[firstAudio] == null)
                        {
                            firstAudio = i;
                        }
                    }
                }

                joinAudio = new List<FormatCodecAudio> { audioFormats[firstAudio] };
                joinVideo = new List<FormatCodecVideo> { videoFormats[maxVideo] };
                duration = new List<TimeSpan> { totalDuration };
            }

            // Adds one title per video entry. Audio is looked up at the same index, so joinAudio
            // must have at least as many entries as joinVideo.
            for (int t = 0; t < joinVideo.Count; t++)
            {
                int bitrate = joinVideo[t].Bitrate;
                // A missing input bitrate is replaced by a preset-based estimate from the frame
                // size and frame rate.
                if (bitrate <= 0)
                {
                    bitrate = OutputVideoBitrate(preset, joinVideo[t].Width, joinVideo[t].Height, joinVideo[t].FrameRate, useCuda);
                }
                FormatCodecAudio audio = OutputFormatAudio(preset, joinAudio[t]);
                outputAudioFormats.Add(audio);

                // A title with no output audio format is added with an audio bitrate of 0.
                int audioBitrate = 0;
                if (audio != null)
                {
                    audioBitrate = audio.Bitrate;
                }
                BDState titleState = bitrateCalc.AddTitle(TimeSpanToMicroSecsConverter.Convert(duration[t]), bitrate,
                    audioBitrate, joinVideo[t].Width, joinVideo[t].Height, joinVideo[t].TimeBaseNum, joinVideo[t].TimeBaseDen, joinVideo[t].AspectX, joinVideo[t].AspectY);

                _logger.Debug("AudioBitrate " + audioBitrate);
                _logger.Debug("Duration in microsec" + TimeSpanToMicroSecsConverter.Convert(duration[t]));
                // A failed AddTitle is only logged, and the loop goes on with the remaining
                // titles.
                if (titleState != BDState.Ok)
                {
                    _logger.Debug("bitrateCalc.AddTitle error: " + titleState);
                }
            }
            var r = bitrateCalc.CalcBitrates(cProps.MenuType);
            if (r != BDState.Ok)
            {
                _logger.Debug("bitrateCalc.CalcBitrates error: " + r);
            }

            int videoBitrate = 0, width = 0, height = 0, aspectX = 0, aspectY = 0, timeBaseNum = 0, timeBaseDen = 0;
            // The output video list is built from what the calculator reports per movie, not from
            // the input list, so its length follows MovieCount.
            for (int t = 0; t < bitrateCalc.MovieCount; t++)
            {
                bitrateCalc.GetTrackFormat(t, ref videoBitrate, ref width, ref height, ref aspectX, ref aspectY, ref timeBaseNum, ref timeBaseDen);

                // Each output format is created as a COM object from its class id, then set to
                // H.264 (libx264), yuv420p, and the bitrate, time base and frame size the
                // calculator chose.
                var video = (FormatCodecVideo)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("BAAD6AA7-889D-4DB4-8666-F71544310E82")));
                video.CodecBSTR = "libx264";
                video.Bitrate = videoBitrate;
                video.TimeBaseNum = timeBaseNum;
                video.TimeBaseDen = timeBaseDen;
                video.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;
                video.InitByFrameAspect(width, height, aspectX, aspectY);

                _logger.Debug("VideoBitrate " + videoBitrate);

                outputVideoFormats.Add(video);
            }
            _logger.Debug("End BD calc: " + DateTime.Now.TimeOfDay);

            // Quality is read after CalcBitrates, so it reflects the final bitrate allocation.
            return bitrateCalc.Quality;
        }

        /// <summary>
        /// Single-title wrapper. A null input leaves its list empty, except that a null audio is
        /// kept beside a video, and a null output means no format came back for it.
        /// </summary>
        public static BDQualityType OutputBDProperties(IBDSettings cProps,
            FormatCodecAudio audioFormat,
            FormatCodecVideo videoFormat,
            out FormatCodecAudio outputAudioFormat,
            out FormatCodecVideo outputVideoFormat, TimeSpan duration, bool useCuda)
        {
            List<FormatCodecAudio> audioFormats = new List<FormatCodecAudio>();
            List<FormatCodecVideo> videoFormats = new List<FormatCodecVideo>();

            // A null audio is still added when a video exists, so the audio list stays aligned
            // with the video list at index 0.
            if (audioFormat != null || videoFormat != null)
            {
                audioFormats.Add(audioFormat);
            }
            if (videoFormat != null)
            {
                videoFormats.Add(videoFormat);
            }

            List<TimeSpan> durations = new List<TimeSpan>();
            durations.Add(duration);

            List<FormatCodecAudio> oAudioFormats;
            List<FormatCodecVideo> oVideoFormats;
            BDQualityType type = OutputBDProperties(cProps, audioFormats, videoFormats, out oAudioFormats, out oVideoFormats, durations, useCuda);
            // Audio outputs are produced only for video entries, so without a video the audio
            // result is null as well.
            outputAudioFormat = oAudioFormats.Count > 0 ? oAudioFormats[0] : null;
            outputVideoFormat = oVideoFormats.Count > 0 ? oVideoFormats[0] : null;
            return type;
        }

        /// <summary>
        /// Reports whether any URL track, or with the toggle on any playlist, is still being
        /// parsed.
        /// </summary>
        private bool IsCalculating()
        {
            var isCalcurating = false;
            foreach (Track track in _tracks)
            {
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>() &&
                    track is URLPlayListTrack playListTrack &&
                    playListTrack.Parser?.IsCompleted == false)
                {
                    isCalcurating = true;
                    break;
                }
                // A track whose Parser is null makes the comparison false, so it counts as
                // finished.
                if (track is URLTrack urlTrack && urlTrack.Parser?.IsCompleted == false)
                {
                    isCalcurating = true;
                    break;
                }
            }
            return isCalcurating;
        }
    }
}
