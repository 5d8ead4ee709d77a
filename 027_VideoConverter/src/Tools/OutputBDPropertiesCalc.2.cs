/*
 * Computes output video and audio formats and a summary string for a Blu-ray conversion of the
 * current tracks. CalculateProperties(out async) is the entry point. It waits on a timer while any
 * URL track is still parsing and cancels a job that is already running. Otherwise it fills URL
 * track properties and computes either inline or on the BackgroundWorker. The worker body collects
 * the input formats and calls the static OutputBDProperties, which fits every title into the disc
 * capacity through BDBitrateCalc. It then stores the results on the tracks or the join settings
 * and builds PropertiesString. When the timer finds every parser done, it reruns the entry point
 * and raises CalculationFinished.
 */
namespace VideoConverter.Tools
{
    #region Using Directives

    using BDWriter;
    using ConverterCommon;
    using ConverterCommon.CCSettingsTools;
    using ConverterCommon.DataConverters;
    using ConverterCommon.Models;
    using ConverterCommon.Models.ConvertSettings;
    using ConverterCommon.Models.Tracks;
    using ConverterCommon.Tools;
    using WelroTo;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using VideoConverter.Models.ConvertSettings;
    using VideoConverter.Models.DownloadURL;
    using Wrappers;
    using Common;
    using Common.Presets;

    #endregion

    public partial class OutputBDPropertiesCalc : OutputPropertiesCalcBase
    {
        #region Constructors

        static OutputBDPropertiesCalc()
        {
            // The logger is static because the static OutputBDProperties writes to it as well as
            // the instance methods.
            _logger = LogManager.GetCurrentClassLogger();
        }
        
        public OutputBDPropertiesCalc(BDSettings convertProperties, List<Track> tracks, IOptions options)
            : base(convertProperties, tracks, options.UseCUDA)
        {
            // The same handler serves as the worker's DoWork body and as the synchronous path,
            // which calls it with null arguments.
            _calculator.DoWork += CalculateProperties;
            _calculator.RunWorkerCompleted += CalculateCompleted;
            _BDSettings = convertProperties;
            _options = options;
        }
        
        #endregion
        
        #region Main Methods
        
        public string CalculateProperties(out bool async)
        {
            // async tells the caller whether the returned string is final (false) or a placeholder
            // that is still being calculated (true).
            async = false;
            ClearOutputProperties();

            // While a URL track is still parsing, show the placeholder and let CalcTimerTick retry
            // later.
            if (IsCalculating())
            {
                SetTimer();
                SetCalculatingString();
                async = true;
                return PropertiesString;
            }

            // A running job is cancelled, and the recalculation is left to the timer instead of
            // being restarted here.
            if (_calculator.IsBusy)
            {
                CancelCalculation();
                SetTimer();
                SetCalculatingString();
                async = true;
                return PropertiesString;
            }
            
            // URL tracks take their properties from the current convert settings before their
            // formats are read.
            foreach (Track track in _tracks)
            {
                (track as URLTrack)?.FillProperties(_convertProperties);
            }
            
            // Up to MaxSyncTracksCount tracks are computed on the calling thread, so the returned
            // string is final and async stays false.
            if (_tracks.Count <= MaxSyncTracksCount)
            {
                CalculateProperties(null, null);
                return PropertiesString;
            }            
            
            // Larger sets go to the worker. The caller gets the placeholder, and
            // CalculateCompleted signals when the run ends.
            _calculator.RunWorkerAsync();
            async = true;
            SetCalculatingString();
            return PropertiesString;            
        }

        private void CalculateProperties(object sender, DoWorkEventArgs e)
        {
            // IsBusy is true only when this runs as the worker. Culture and priority are therefore
            // set only on that background thread, so localized strings follow the options'
            // culture.
            if (_calculator.IsBusy)
            {
                Thread.CurrentThread.CurrentCulture = _options.CultureInfo;
                Thread.CurrentThread.CurrentUICulture = _options.CultureInfo;
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
            }
            
            Preset preset = _convertProperties.LoadPreset();

            List<FormatCodecAudio> inputAudioFormats;
            List<FormatCodecVideo> inputVideoFormats;
            List<TimeSpan> durations;

            FillInputProperties(out inputVideoFormats, out inputAudioFormats, out durations);

			List<FormatCodecAudio> outputAudioFormats;
			List<FormatCodecVideo> outputVideoFormats;
			// The calculated quality is stored on the settings. For a join the output lists hold
			// one entry.
			_BDSettings.Quality = OutputBDProperties(_BDSettings as IBDSettings, inputAudioFormats, inputVideoFormats, out outputAudioFormats,
				out outputVideoFormats, durations, _options.UseCUDA, JoinSettings.Join);
            if (JoinSettings.Join)
            {
                JoinSettings.Instance.OutputAudioFormat = outputAudioFormats[0];
                JoinSettings.Instance.OutputVideoFormat = outputVideoFormats[0];
            }
            else
            {
                // Without a join, output entry i belongs to track i, so both lists need at least
                // as many entries as there are tracks.
                for (int i = 0; i < _tracks.Count; i++)
                {
                    _tracks[i].OutputAudioFormat = outputAudioFormats[i];
                    _tracks[i].OutputVideoFormat = outputVideoFormats[i];
                }
            }

			FormatCodecAudio channels = null;
            // A join or a single track has one output format, which the full property strings
            // describe.
            if (JoinSettings.Join || _tracks.Count == 1)
            {
				// A non-positive time base numerator falls back to a 1/25 time base before
				// formatting.
				if (outputVideoFormats[0].TimeBaseNum <= 0)
				{
					outputVideoFormats[0].TimeBaseDen = 25;
					outputVideoFormats[0].TimeBaseNum = 1;
				}
                VideoProperties = VideoPropsString(outputVideoFormats[0], VideoPropType.Full);
                // The audio text is built from the first input audio format; channels starts as
                // null and is passed by ref.
                AudioProperties = OutputAudioProperties(preset, inputAudioFormats[0], AudioPropType.Full, ref channels);
            }
            else
            {
                // For several separate titles, a representative summary is built from one libx264
                // format with a bitrate estimated from disc size and total duration.
                VideoProperties = "";

                FormatCodecVideo outVideo = new FormatCodecVideo();
                switch (_BDSettings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        // The division is truncated to int before the 1000 factor. For example, a
                        // size-per-second of 1,000,000 gives 1,000,000/1024*8 = 7812.5, truncated
                        // to 7812, then 7,812,000, capped by MaxVideoBitrate. The double-layer
                        // branch truncates after the factor and gives 7,812,500.
                        outVideo.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                                                    (int) ((BDSettings.StandardBDSize/SizeEstimator.TotalDuration.TotalSeconds)/1024.0*8.0)*1000);
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        outVideo.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                                                    (int) ((BDSettings.DoubleLayerBDSize/SizeEstimator.TotalDuration.TotalSeconds)/1024.0*8.0*1000.0));
                        break;
                }
                // A 100x100 frame with a 16:9 aspect and the libx264 codec is what the summary
                // describes.
                outVideo.InitByFrameAspect(100, 100, 16, 9);
                outVideo.CodecBSTR = "libx264";
                VideoProperties = VideoPropsString(outVideo, VideoPropType.NoAC3);

                // Audio is summarized by the original-channels label rather than by a per-track
                // format.
                AudioProperties = MiroVia.WndLblOriginalChannels;
            }

            // The result joins video, audio and total duration with em dashes, after which
            // IsCalculatingConvertSettings is cleared.
            PropertiesString = VideoProperties + " — " + AudioProperties + " — " + TimeSpanToStringConverter.Convert(SizeEstimator.TotalDuration, false);
            _BDSettings.IsCalculatingConvertSettings = false;
        }

        private void CalculateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // CalculationFinished is raised only for a run that was neither cancelled nor marked
            // by a user cancel. The user-cancel flag is then reset for the next run.
            if (CalculationFinished != null && !e.Cancelled && !_calculator.CancellationPending && !_userCancel)
            {
                CalculationFinished();
            }
            if (_userCancel)
            {
                _userCancel = false;
            }
        }

        private void FillInputProperties(out List<FormatCodecVideo> videoFormats,out List<FormatCodecAudio> audioFormats, out List<TimeSpan> durations)
        {
            videoFormats = new List<FormatCodecVideo>();
            audioFormats = new List<FormatCodecAudio>();
            durations = new List<TimeSpan>();
            // The three lists are index-aligned: entry i of each list comes from track i.
            foreach (Track track in _tracks)
            {
                audioFormats.Add(track.AudioFormat);
                FormatCodecVideo videoFormat = track.VideoFormatWithAspect.CreateCopy();
                videoFormats.Add(videoFormat);
                durations.Add(track.Duration);
            }
        }

        private void SetCalculatingString()
        {
            // Both property fields show the calculating placeholder. With one track, the whole
            // string is that placeholder too.
            VideoProperties = AudioProperties = QuavaLia.CalculatingFormatProperties;

            if (_tracks.Count == 1)
            {
                PropertiesString = QuavaLia.CalculatingFormatProperties;
            }
            else
            {
                // With several tracks, an estimate is shown in the meantime, built the same way as
                // the multi-title summary.
                FormatCodecVideo outVideo = new FormatCodecVideo();
                switch (_BDSettings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        outVideo.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                                                    (int) ((BDSettings.StandardBDSize/SizeEstimator.TotalDuration.TotalSeconds)/1024.0*8.0*1000.0));
                        break;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        outVideo.Bitrate = Math.Min(BDSettings.MaxVideoBitrate,
                                                    (int) ((BDSettings.DoubleLayerBDSize/SizeEstimator.TotalDuration.TotalSeconds)/1024.0*8.0*1000.0));
                        break;
                }
                outVideo.InitByFrameAspect(100, 100, 16, 9);
                outVideo.CodecBSTR = "libx264";
                PropertiesString = VideoPropsString(outVideo, VideoPropType.NoAC3Audio);

                PropertiesString += " — ";
                AudioProperties = MiroVia.WndLblOriginalChannels;
                // AC3 is prefixed unless there is no audio, and 48 kHz is added only when the
                // label has no kHz figure. For example, a label "Stereo" gives "AC3, 48 kHz,
                // Stereo".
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
                {
                    PropertiesString += AudioProperties;
                }

                PropertiesString += " — " + TimeSpanToStringConverter.Convert(SizeEstimator.TotalDuration, false);
            }
        }
        
        protected override void CalcTimerTick(object sender, EventArgs e)
        {
            // One unfinished URL parser is enough to return early; the timer keeps ticking until
            // every URL track's parser completes.
            foreach (Track track in _tracks)
            {
                if ((track is URLTrack) && !(track as URLTrack).Parser.IsCompleted)
                {
                    return; // wait
                }                
            }

            _calcTimer.Stop();

            bool async;
            // The rerun may go async again, but CalculationFinished is raised here either way.
            PropertiesString = CalculateProperties(out async);
            
            if (CalculationFinished != null)
            {
                CalculationFinished();
            }
        }
        #endregion
        
        #region Static methods
        
        public static BDQualityType OutputBDProperties(IBDSettings cProps, List<FormatCodecAudio> audioFormats, List<FormatCodecVideo> videoFormats,  out List<FormatCodecAudio> outputAudioFormats, out List<FormatCodecVideo> outputVideoFormats,
          List<TimeSpan> durations, bool useCuda, bool join = false)
        {
            _logger.Debug("Start BD calc: " + DateTime.Now.TimeOfDay);
            outputAudioFormats = new List<FormatCodecAudio>();
            outputVideoFormats = new List<FormatCodecVideo>();
            // Usable capacity is the disc size divided by 1.02; for example, 25,500 becomes
            // 25,000. Any other disc size leaves it at 0.
            double diskSize = 0d;
            switch (cProps.DiscSize)
            {
                case DiscSettings.DiscSizes.BDStandard:
                    diskSize = BDSettings.StandardBDSize/1.02;
                    break;
                case DiscSettings.DiscSizes.BDDoubleLayer:
                    diskSize = BDSettings.DoubleLayerBDSize/1.02;
                    break;
            }

            BDBitrateCalc bitrateCalc = new BDBitrateCalc();
            // The menu chapter period and menu bitrate are set before titles are added, and a menu
            // duration is set only for a video menu.
            bitrateCalc.ChapterPeriod = BDSettings.MenuChapterPeriod;
            bitrateCalc.MenuFormatCodecVideo.Bitrate = DiscSettings.MenuVideoBitrate;
            if (cProps.MenuType == BDMenuType.Video)
            {
                bitrateCalc.MenuDuration = BDSettings.MenuPageDuration.Convert();
            }
            bitrateCalc.DiskSize = (long)diskSize;
            
            Preset preset = cProps.LoadPreset();

            List<FormatCodecAudio> calcAudioFormats = audioFormats;
            List<FormatCodecVideo> calcVideoFormats = videoFormats;
            List<TimeSpan> calcDurations = durations;
            // When several inputs are joined, they collapse into one title. The largest frame
            // supplies the video, by width with height as the tie-break; for example, 1280x720,
            // 1920x1080 and 1920x800 pick the second. The first non-null audio format supplies the
            // audio, and the durations are summed.
            if (videoFormats.Count > 1 && join)
            {
                TimeSpan allDurations = TimeSpan.Zero;
                int videoFormatWidthIndex = 0;
                int audioFormatIndex = 0;
                // find videoformat with max resolution
                for (int i = 0; i < videoFormats.Count; i++)
                {
                    allDurations += durations[i];
                    if (videoFormats[i] != null)
                    {
                        if (videoFormats[i].Width > videoFormats[videoFormatWidthIndex].Width)
                        {
                            videoFormatWidthIndex = i;
                        }
                        else if (videoFormats[i].Width == videoFormats[videoFormatWidthIndex].Width)
                        {
                            if (videoFormats[i].Height > videoFormats[videoFormatWidthIndex].Height)
                            {
                                videoFormatWidthIndex = i;
                            }
                        }
                    }
                    if(audioFormats[i] != null && audioFormats[audioFormatIndex] == null)
                    {
                        audioFormatIndex = i;
                    }
                }
                calcAudioFormats = new List<FormatCodecAudio> { audioFormats[audioFormatIndex] };
                calcVideoFormats = new List<FormatCodecVideo> { videoFormats[videoFormatWidthIndex] };
                calcDurations = new List<TimeSpan> { allDurations };
            }

			// For each title, a zero or negative input bitrate is replaced by the preset's
			// estimate for its size and frame rate. A null output audio format adds no audio
			// bitrate.
			for (int i = 0; i < calcVideoFormats.Count; i++)
			{
				int vb = calcVideoFormats[i].Bitrate;
				if (vb <= 0)
				{
					vb = OutputPropertiesCalcBase.OutputVideoBitrate(preset, calcVideoFormats[i].Width, calcVideoFormats[i].Height, calcVideoFormats[i].FrameRate, useCuda);
				}
				FormatCodecAudio audioFormat = OutputFormatAudio(preset, calcAudioFormats[i]);
				outputAudioFormats.Add(audioFormat);
				int ab = 0;
				if (audioFormat != null)
				{
					ab = audioFormat.Bitrate;
				}
                // The duration is passed in the converted unit that the log below names
                // microseconds, together with time base and aspect. A non-OK state is only logged,
                // and the loop continues.
                BDState res = bitrateCalc.AddTitle(calcDurations[i].Convert(), vb,
                                                   ab, 
                                                   calcVideoFormats[i].Width, calcVideoFormats[i].Height, 
                                                   calcVideoFormats[i].TimeBaseNum, calcVideoFormats[i].TimeBaseDen,
                                                   calcVideoFormats[i].AspectX, calcVideoFormats[i].AspectY);
			    _logger.Debug("AudioBitrate " + ab);
			    _logger.Debug("Duration in microsec" + calcDurations[i].Convert());
                if (res != BDState.OK)
                {
                    _logger.Debug("bitrateCalc.AddTitle error: " + res);
                }
			}

            // Bitrates are shared out only after every title has been added, taking the menu type
            // into account. A failure is only logged.
            BDState state = bitrateCalc.CalcBitrates(cProps.MenuType);
            if (state != BDState.OK)
            {
                _logger.Debug("bitrateCalc.CalcBitrates error: " + state);
            }

            int Num = 0, Den = 0;
            int vb2 = 0, w = 0, h = 0, Ax = 0, Ay = 0;
            // Each calculator movie becomes a new libx264 YUV420P format in calculator order,
            // carrying the computed bitrate, frame size, aspect and time base.
            for (int i = 0; i < bitrateCalc.MovieCount; i++)
            {
                bitrateCalc.GetTrackFormat(i, ref vb2, ref w, ref h, ref Ax, ref Ay, ref Num, ref Den);
            
                FormatCodecVideo outVideo = new FormatCodecVideo { CodecBSTR = "libx264", Bitrate = vb2, TimeBaseNum = Num, TimeBaseDen = Den, PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P };	
                outVideo.InitByFrameAspect(w, h, Ax, Ay);
				_logger.Debug("VideoBitrate " + vb2);
                 
                outputVideoFormats.Add(outVideo);
                
            }
            _logger.Debug("End BD calc: " + DateTime.Now.TimeOfDay);
            
            return bitrateCalc.Quality;
        }

		/// <summary>
		/// Single-title wrapper. A null video format becomes an empty list, a null audio format beside
		/// a video stays a null entry, and the matching output is null when the calculation produces
		/// no entry.
		/// </summary>
		public static BDQualityType OutputBDProperties(IBDSettings cProps, FormatCodecAudio audioFormat, FormatCodecVideo videoFormat, out FormatCodecAudio outputAudioFormat, out FormatCodecVideo outputVideoFormat,
			TimeSpan duration, bool useCuda)
		{
			List<FormatCodecAudio> audioFormats = new List<FormatCodecAudio>();
			List<FormatCodecVideo> videoFormats = new List<FormatCodecVideo>();

			// With audio but no video, the calculation loop runs zero times, so both outputs come
			// back null.
			if (audioFormat != null || videoFormat != null)
			{
				audioFormats.Add(audioFormat);
			}
			if (videoFormat != null)
			{
				videoFormats.Add(videoFormat);
			}
			List<TimeSpan> durations = new List<TimeSpan> { duration };
			// The output lists are written into the same variables, because the input lists are
			// not needed after the call; join keeps its default of false.
			BDQualityType qt = OutputBDProperties(cProps, audioFormats, videoFormats, out audioFormats, out videoFormats, durations, useCuda);
            outputAudioFormat = audioFormats.Count > 0 ? audioFormats[0] : null;
			outputVideoFormat = videoFormats.Count > 0 ? videoFormats[0] : null;
			return qt;
		}
        #endregion
        
        #region Private methods
        
        /// <summary>
        /// Returns true as soon as one URL track's parser has not completed; non-URL tracks never
        /// hold the calculation back.
        /// </summary>
        private bool IsCalculating()
        {
            bool isCalculating = false;
            foreach (Track track in _tracks)
            {
                if ((track is URLTrack) && !((track as URLTrack).Parser.IsCompleted))
                {
                    isCalculating = true;
                    break;
                }                
            } 
            return isCalculating;           
        }
        #endregion
    }
}
