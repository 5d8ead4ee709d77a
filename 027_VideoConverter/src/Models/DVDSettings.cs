/*
 * Holds the DVD-specific conversion and burning settings, and persists the loop flag, drive, menu,
 * audio-choice and template indices in the settings registry store. The values are loaded in the
 * constructor and saved on process exit and in the finalizer. UpdateDiscFormats is the central
 * step. It picks the audio formats through CalculateAudioFormat and the frame size from the joined
 * duration and disc size. It then reserves the estimated menu size and solves VideoBitrate for the
 * video bitrate that fills the rest of the disc. TotalDVDSize is the forward form of that size
 * estimate, and FillDrives lists the burner devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroTo;
using System.Windows;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models.ConvertSettings;
using Common.Presets;
using VideoConverter.Tools;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models
{
    public class DVDSettings : DiscSettings, IDVDSettings
    {
        private const int MaxDVDVideoBitrate = 9000000; //9 MBit

        /// <summary>
        /// Shared by every instance; UpdateDiscFormats logs the chosen frame size and the resulting
        /// size estimate through it.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        #region Consts
        public const string LoopString = "DVDLoop";
        public const string DriveString = "DVDDrive";
        public const string MenuIndexString = "DVDMenuIndex";
        public const string AudioIndexString = "DVDAudioIndex";
        public const string MenuTemplateIndexString = "DVDMenuTemplateIndex";

        public const int DVDPALWidth = 720;
        public const int DVDPALHalfWidth = 352;
        public const int DVDPALHeight = 576;
        public const int DVDPALHalfHeight = 288;

        public const int DVDNTSCWidth = 720;
        public const int DVDNTSCHalfWidth = 352;
        public const int DVDNTSCHeight = 480;
        public const int DVDNTSCHalfHeight = 240;

        /// <summary>
        /// Measured in ticks: 15,000,000 ticks is 1.5 s, and MenuDuration multiplies it by 10 to
        /// get 15 s per menu page.
        /// </summary>
        public static double DVDMenuChapterTime = 15000000;

        /// <summary>
        /// Capacities in bytes. They are the totalSize passed to VideoBitrate, and their ratios to
        /// StandardDVDSize scale every duration threshold (about 0.298 for mini and 1.809 for
        /// double layer).
        /// </summary>
        public static double MiniDVDSize = 1397200000;
        public static double StandardDVDSize = 4690600000;
        public static double DoubleLayerDVDSize = 8483000000;

        public static int DVDMaxLengthMiniInHours = 5; // hours
        public static int DVDMaxLengthStandardInHours = 20; // hours
        public static int DVDMaxLengthDoubleLayerInHours = 38; // hours
        #endregion

        #region Properties
        public bool Loop { get; set; }

        /// <summary>
        /// Set by CalculateDVDAspect. It selects 16:9 rather than 4:3 in UpdateDiscFormats.
        /// </summary>
        public bool IsWideScreen { get; set; }
        int _menuIndex;
        /// <summary>
        /// Menu style stored in the registry. ReadFromRegistry keeps only 0, 2, 3 or 4;
        /// MenuDuration maps it to a menu length.
        /// </summary>
        public int MenuIndex
        {
            get { return _menuIndex; }
            set { _menuIndex = value; }
        }

        FormatCodecVideo _videoFormat;
        public FormatCodecVideo VideoFormat { get { return _videoFormat; } } 
        
        /// <summary>
        /// Selects from AudioFormats by AudioIndex. After UpdateDiscFormats, index 0 holds the AC3
        /// candidate and index 1 the MP2 candidate.
        /// </summary>
        public FormatCodecAudio AudioFormat { get { return AudioFormats[_audioIndex]; } }
        public List<FormatCodecAudio> AudioFormats { get; set; }
        int _audioIndex;
        public int AudioIndex { get { return _audioIndex; } set { _audioIndex = value; } } 
        
        public FormatCodecVideo MenuVideoFormat { get { return _menuVideoFormat; } }
        public FormatCodecAudio MenuAudioFormat { get { return _menuAudioFormat; } }
        
        /// <summary>
        /// For index 3, each page of up to six chapters lasts 15 s, so 14 tracks give 14/6+1 = 3
        /// pages, which is 45 s. Index 4 is passed as type 3 with a zero chapter time, so it yields
        /// zero. Other indices go straight to GetMenuDuration; index 2 gives 0.2 s per page.
        /// </summary>
        public TimeSpan MenuDuration
        {
            get
            {
                switch (_menuIndex)
                {
                    case 3:
                        return GetMenuDuration(3, Track.Tracks.Count, TimeSpan.FromTicks((long)(10* DVDMenuChapterTime)));
                    case 4:
                        return GetMenuDuration(3 /*shade*/, Track.Tracks.Count, TimeSpan.Zero);
                    default:
                        return GetMenuDuration(_menuIndex, Track.Tracks.Count, TimeSpan.Zero);
                }
            }
        }

        public List<DVDMenuTemplate> MenuTemplateList { get; set; }
        public int MenuTemplateIndex { get; set; }


        public DiscSettings.DiscSizes DVDSize
        {
            get;
            set;
        }

        string  _outputFileName;
        /// <summary>
        /// A null value is stored as an empty string. Only a real change of name clears the global
        /// rewrite-existing-file flag; setting the same name again leaves it as it is.
        /// </summary>
        public override string OutputFileName
        {
            get
            {
                return _outputFileName;
            }
            set
            {
                if (value == null)
                {
                    value = "";
                }
                string backup = _outputFileName;
                _outputFileName = value;
                if (_outputFileName != backup)
                {
                    SettingsBase.RewriteExistenedFile = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Defaults are set first. ReadFromRegistry then overrides Loop, the menu index, the drive,
        /// the audio index and the template list. Two audio slots are created because
        /// UpdateDiscFormats and AudioIndex address indices 0 and 1.
        /// </summary>
        public DVDSettings()
        {
            Format = "DVD";
            Loop = false;
            _menuIndex = 0;
            _videoFormat = new FormatCodecVideo();

            AudioFormats = new List<FormatCodecAudio>();
            AudioFormats.Add(new FormatCodecAudio());
            AudioFormats.Add(new FormatCodecAudio());

            _menuAudioFormat = new FormatCodecAudio();
            _menuVideoFormat = new FormatCodecVideo();
            DVDSize = DiscSizes.DVDStandard;
            ReadFromRegistry();
            // The handler captures this instance, so the settings are written back when the
            // process exits, even if the object is never collected.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => WriteToRegistry();
        }
        /// <summary>
        /// Settings are saved when the process exits and also when the finalizer runs.
        /// </summary>
        ~DVDSettings()
        {
            WriteToRegistry();
        }

        #region DVDLoop options
        /// <summary>
        /// Holds the lock on the shared registry object for the whole open/read/close sequence, so
        /// that other settings classes using the same object do not interleave with it.
        /// </summary>
        void ReadFromRegistry()
        {
            lock (SettingsBase.Regedit)
            {
                SettingsBase.Regedit.Open(false);
                Loop = SettingsBase.Regedit.GetValue(DVDSettings.LoopString, false);
                CurrentDrive = SettingsBase.Regedit.GetValue(DVDSettings.DriveString, string.Empty);
                // The default is 3 when no value is stored. Any stored value outside 0, 2, 3 and 4
                // is also replaced by 3 below.
                _menuIndex = SettingsBase.Regedit.GetValue(DVDSettings.MenuIndexString, 3);
                // if no menu/autoplay
                if (_menuIndex != 0 && _menuIndex != 2 && _menuIndex != 3 && _menuIndex != 4)
                {
                    _menuIndex = 3;
                }
                _audioIndex = SettingsBase.Regedit.GetValue(DVDSettings.AudioIndexString, 0);
                // The template list is reloaded here. A stored template index that falls outside
                // the new list falls back to 0.
                MenuTemplateList = DVDMenuTemplate.LoadDVDMenuTemplates();
                MenuTemplateIndex = SettingsBase.Regedit.GetValue(DVDSettings.MenuTemplateIndexString, 0);
                if (MenuTemplateIndex >= MenuTemplateList.Count) MenuTemplateIndex = 0;
                SettingsBase.Regedit.Close();
            }
        }
        /// <summary>
        /// Uses the same lock and open/close pairing as ReadFromRegistry, but opens with true for
        /// writing.
        /// </summary>
        void WriteToRegistry()
        {
            lock (SettingsBase.Regedit)
            {
                SettingsBase.Regedit.Open(true);

                SettingsBase.Regedit.SetValue(DVDSettings.MenuIndexString, MenuIndex);
                SettingsBase.Regedit.SetValue(DVDSettings.LoopString, Loop);

                // The drive is written only once FillDrives has filled Drives. Until then the
                // value read at start-up is left in the store.
                if (Drives != null && Drives.Count > 0)
                {
                    SettingsBase.Regedit.SetValue(DVDSettings.DriveString, this.CurrentDrive);
                }

                SettingsBase.Regedit.SetValue(DVDSettings.AudioIndexString, _audioIndex);
                SettingsBase.Regedit.SetValue(DVDSettings.MenuTemplateIndexString, MenuTemplateIndex);
                SettingsBase.Regedit.Close();
            }
        }
        #endregion
        #region Calc DVD formats for chosen tracks

        /// <summary>
        /// Compares each track's aspect ratio with 4:3 and 16:9, using the ratio of the larger to
        /// the smaller so the cost is at least 1, and weights it by duration in ticks. The target
        /// with the smaller total wins. A 1-hour 1920x1080 track costs 1.333 per tick against 4:3
        /// and 1.0 against 16:9, so the result is widescreen. Tracks without a frame size are
        /// ignored. With no sized tracks, or with equal sums, both totals tie and 4:3 is kept.
        /// </summary>
        public void CalculateDVDAspect()
        {
            int tracksCount = Track.Tracks.Count;
            List<long> durations = new List<long>();
            List<double> aspects = new List<double>();
            int i;

            for (i = 0; i < tracksCount; i++)
            {
                if (Track.Tracks[i].VideoFormat.Height > 0 && Track.Tracks[i].VideoFormat.Width > 0)
                {
                    aspects.Add((double)Track.Tracks[i].VideoFormat.Width / Track.Tracks[i].VideoFormat.Height);
                    durations.Add(Track.Tracks[i].Duration.Ticks);
                }
            }

            double[] gAspects = { 4 / 3.0, 16 / 9.0 };
            double[] gDests = { 0, 0 };
            int j, k;

            for (j = 0; j < 2; j++)
            {
                gDests[j] = 0.0;
                for (k = 0; k < aspects.Count; k++)
                {
                    double coef = aspects[k] / gAspects[j];
                    if (coef < 1.0)
                        coef = 1.0 / coef;

                    gDests[j] += coef * durations[k];
                }
            }

            // Despite its name, this ends up holding the index of the smaller weighted sum.
            int maxIndex = 0;
            for (j = 1; j < 2; j++)
            {
                if (gDests[j] < gDests[maxIndex])
                    maxIndex = j;
            }

            IsWideScreen = maxIndex == 1;
        }

        public FM_ChannelLayout ChannelsLayout { get; set; }

        /// <summary>
        /// Chooses channels and bitrate in tiers of joined duration. The tier limits are 2.5, 4, 6,
        /// 8 and 12 hours for a standard disc, scaled by the capacity ratio for the other sizes;
        /// for double layer the first limit is about 4.52 h. Six channels are used only for AC3
        /// with a 6+ channel source in the first three tiers. For example, a 5.1 source of 3 h on a
        /// standard disc gets AC3 with 6 channels at 256000. The codec is AC3 or MP2, and the
        /// sample rate is always 48000.
        /// </summary>
        public FormatCodecAudio CalculateAudioFormat(bool isAC3)
        {
            bool sourceHas6Channels = false;

            Track longestTrack = LongestTrack();
            if (longestTrack.AudioFormat != null)
                sourceHas6Channels = longestTrack.AudioFormat.Channels >= 6;

            FM_ChannelLayout layout = FM_ChannelLayout.FM_CH_LAYOUT_UNKNOWN;
            // DVD audio format
            FormatCodecAudio aTarFrmt = new FormatCodecAudio();

            TimeSpan joinDur = SettingsBase.JoinDuration;

            aTarFrmt.ChannelLayout = ChannelsLayout;
            if ((joinDur < TimeSpan.FromHours(2.5) && DVDSize == DiscSizes.DVDStandard)
                || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 2.5) && DVDSize == DiscSizes.DVDDoubleLayer)
                || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 2.5) && DVDSize == DiscSizes.DVDMini))
            {
                // AC3 with a multichannel source keeps 6 channels at a higher bitrate; every other
                // case falls back to stereo.
                aTarFrmt.Channels = sourceHas6Channels && isAC3 ? 6 : 2;
                aTarFrmt.Bitrate = sourceHas6Channels && isAC3 ? 320000 : 256000;
            }
            else if ((joinDur < TimeSpan.FromHours(4.0) && DVDSize == DiscSizes.DVDStandard)
                || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 4.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 4.0) && DVDSize == DiscSizes.DVDMini))
            {
                aTarFrmt.Channels = sourceHas6Channels && isAC3 ? 6 : 2;
                aTarFrmt.Bitrate = sourceHas6Channels && isAC3 ? 256000 : 224000;
            }
            else if ((joinDur < TimeSpan.FromHours(6.0) && DVDSize == DiscSizes.DVDStandard)
                || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 6.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 6.0) && DVDSize == DiscSizes.DVDMini))
            {
                aTarFrmt.Channels = sourceHas6Channels && isAC3 ? 6 : 2;
                aTarFrmt.Bitrate = sourceHas6Channels && isAC3 ? 256000 : 192000;
            }
            else if ((joinDur < TimeSpan.FromHours(8.0) && DVDSize == DiscSizes.DVDStandard)
                || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 8.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 8.0) && DVDSize == DiscSizes.DVDMini))
            {
                aTarFrmt.Channels = 2;
                aTarFrmt.Bitrate = 128000;
            }
            else if ((joinDur < TimeSpan.FromHours(12.0) && DVDSize == DiscSizes.DVDStandard)
                   || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 12.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                   || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 12.0) && DVDSize == DiscSizes.DVDMini))
            {
                aTarFrmt.Channels = 2;
                aTarFrmt.Bitrate = 96000;
            }
            else
            {
                // Past the 12-hour tier, mono at 64000 is used.
                aTarFrmt.Channels = 1;
                aTarFrmt.Bitrate = 64000;
            }

            // for stereo returns unknown (internal la decision)
            if (longestTrack.AudioFormat != null && longestTrack.AudioFormat.Channels == aTarFrmt.Channels)
                layout = longestTrack.AudioFormat.ChannelLayout;

            aTarFrmt.ChannelLayout = layout;
            aTarFrmt.CodecBSTR = isAC3 ? "ac3" : "mp2";
            aTarFrmt.SampleRate = 48000;

            return aTarFrmt;
        }

        /// <summary>
        /// Must run after the track list and DVDSize are set. It fills both audio candidates and
        /// the menu audio, then the codec and pixel format, then the frame size and time base.
        /// After that it sets the aspect, reserves the menu size and finally derives the video
        /// bitrate. The menu's own audio bitrate is not set here, so TotalDVDSize uses whatever
        /// value it already holds.
        /// </summary>
        public override void UpdateDiscFormats()
        {
            AudioFormats[0] = CalculateAudioFormat(true);
            AudioFormats[1] = CalculateAudioFormat(false);

            if (_menuAudioFormat == null)
                _menuAudioFormat = new FormatCodecAudio();

            _menuAudioFormat.Channels = 2;
            // Menu audio follows the currently selected track audio's codec and sample rate, so
            // AudioIndex must already be valid.
            _menuAudioFormat.CodecBSTR = AudioFormat.CodecBSTR;
            _menuAudioFormat.SampleRate = AudioFormat.SampleRate;

            if (_menuVideoFormat == null)
                _menuVideoFormat = new FormatCodecVideo();

            if (_videoFormat == null)
                _videoFormat = new FormatCodecVideo();

            _videoFormat.CodecBSTR = "mpeg2video";
            _menuVideoFormat.CodecBSTR = _videoFormat.CodecBSTR;

            _videoFormat.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;
            _menuVideoFormat.PixelFormat = _videoFormat.PixelFormat;

            int width, height, menuWidth, menuHeight;

            TimeSpan joinDur = SettingsBase.JoinDuration;

            // PAL uses a time base of 1/25 and 720x576 frames. NTSC uses 1001/30000 and 720x480
            // frames. The menu always keeps the full frame size, while the main video steps down
            // with longer content.
            if (Options.Instance.IsPAL)
            {
                _videoFormat.TimeBaseDen = 25;
                _videoFormat.TimeBaseNum = 1;

                menuWidth = VideoConverter.Models.DVDSettings.DVDPALWidth;
                menuHeight = VideoConverter.Models.DVDSettings.DVDPALHeight;


                // On a standard disc, under 5 h keeps full resolution, under 10 h halves the width
                // to 352, and beyond that also halves the height. For double layer the limits are
                // about 9.04 h and 18.09 h; for mini they are about 1.49 h and 2.98 h.
                if ((joinDur < TimeSpan.FromHours(10.0 / 2.0) && DVDSize == DiscSizes.DVDStandard)
                    || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 10 / 2.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                    || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 10 / 2.0) && DVDSize == DiscSizes.DVDMini))
                {
                    width = VideoConverter.Models.DVDSettings.DVDPALWidth;
                    height = VideoConverter.Models.DVDSettings.DVDPALHeight;
                }
                else if ((joinDur < TimeSpan.FromHours(20.0 / 2.0) && DVDSize == DiscSizes.DVDStandard)
                    || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 20 / 2.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                    || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 20 / 2.0) && DVDSize == DiscSizes.DVDMini))
                {
                    width = VideoConverter.Models.DVDSettings.DVDPALHalfWidth;
                    height = VideoConverter.Models.DVDSettings.DVDPALHeight;
                }
                else
                {
                    width = VideoConverter.Models.DVDSettings.DVDPALHalfWidth;
                    height = VideoConverter.Models.DVDSettings.DVDPALHalfHeight;
                }
            }
            else
            {
                _videoFormat.TimeBaseDen = 30000;
                _videoFormat.TimeBaseNum = 1001; 

                menuWidth = VideoConverter.Models.DVDSettings.DVDPALWidth;
                menuHeight = VideoConverter.Models.DVDSettings.DVDNTSCHeight;

                if ((joinDur < TimeSpan.FromHours(10.0 / 2.0) && DVDSize == DiscSizes.DVDStandard)
                    || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 10 / 2.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                    || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 10 / 2.0) && DVDSize == DiscSizes.DVDMini))
                {
                    width = VideoConverter.Models.DVDSettings.DVDNTSCWidth;
                    height = VideoConverter.Models.DVDSettings.DVDNTSCHeight;
                }
                else if ((joinDur < TimeSpan.FromHours(20.0 / 2.0) && DVDSize == DiscSizes.DVDStandard)
                    || (joinDur < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 20 / 2.0) && DVDSize == DiscSizes.DVDDoubleLayer)
                    || (joinDur < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 20 / 2.0) && DVDSize == DiscSizes.DVDMini))
                {
                    width = VideoConverter.Models.DVDSettings.DVDNTSCHalfWidth;
                    height = VideoConverter.Models.DVDSettings.DVDNTSCHeight;
                }
                else
                {
                    width = VideoConverter.Models.DVDSettings.DVDNTSCHalfWidth;
                    height = VideoConverter.Models.DVDSettings.DVDNTSCHalfHeight;
                }
            }

            _menuVideoFormat.TimeBaseDen = _videoFormat.TimeBaseDen;
            _menuVideoFormat.TimeBaseNum = _videoFormat.TimeBaseNum;

            if (IsWideScreen)
            {
                _logger.Debug("VideoFormat.InitByFrameAspect(" + width + ", " + height + ", 16, 9);");

                _videoFormat.InitByFrameAspect(width, height, 16, 9);

                _menuVideoFormat.InitByFrameAspect(menuWidth, menuHeight, 16, 9);
            }
            else
            {
                _logger.Debug("VideoFormat.InitByFrameAspect(" + width + ", " + height + ", 4, 3);");

                _videoFormat.InitByFrameAspect(width, height, 4, 3);

                _menuVideoFormat.InitByFrameAspect(menuWidth, menuHeight, 4, 3);
            }

            _menuVideoFormat.Bitrate = DiscSettings.MenuVideoBitrate;

            // The menu is treated as Tracks.Count/6 files, with at least one; 14 tracks count as
            // 2. Its estimated size is subtracted from the disc capacity before the main video
            // bitrate is solved.
            double sizeForMenu = TotalDVDSize(MenuDuration.TotalSeconds, _menuAudioFormat.Bitrate, _menuVideoFormat.Bitrate, _menuVideoFormat.FrameRate, Options.Instance.IsPAL, Math.Max(Track.Tracks.Count / 6, 1));

            double totalDiscSize = 0;
            switch (DVDSize)
            {
                case DiscSizes.DVDMini:
                    totalDiscSize = MiniDVDSize;
                    break;
                case DiscSizes.DVDStandard:
                    totalDiscSize = StandardDVDSize;
                    break;
                case DiscSizes.DVDDoubleLayer:
                    totalDiscSize = DoubleLayerDVDSize;
                    break;
                default:
                    break;
            }

            // If DVDSize is not one of the three DVD sizes, the capacity stays 0, so the free
            // space is negative.
            double freeDiscSize = totalDiscSize - sizeForMenu;

            _videoFormat.Bitrate = VideoBitrate(joinDur.TotalSeconds, freeDiscSize, AudioFormat.Bitrate, _videoFormat.FrameRate, Options.Instance.IsPAL, Track.Tracks.Count);

            _logger.Info("TotalDiscSize = " + TotalDVDSize(joinDur.TotalSeconds, AudioFormat.Bitrate, _videoFormat.Bitrate, _videoFormat.FrameRate, Options.Instance.IsPAL, Track.Tracks.Count));
        }

        /// <summary>
        /// Returns null for an empty list. Tracks without audio cannot replace the current pick,
        /// but the first track is the starting pick even if it has no audio. On equal durations the
        /// earlier track is kept.
        /// </summary>
        Track LongestTrack()
        {
            if (Track.Tracks.Count == 0)
                return null;

            Track result = Track.Tracks[0];
            foreach (Track t in Track.Tracks)
            {
                if (t.AudioFormat == null)
                    continue;

                if (result.Duration < t.Duration)
                    result = t;
            }
            return result;
        }

        /// <summary>
        /// Estimates the authored size in bytes. Each group of startFrames frames adds 2048 + 1024
        /// bytes. Audio bytes are scaled by 2048/2015, one byte per frame is scaled by 2048/2015,
        /// and the remaining video bytes are scaled by 2048/2025. Each file adds half a group of
        /// playback time. For PAL at 25 fps, a 3600 s single file gives joinDur 3600.3 s and 6000.5
        /// groups, which is 12,289,024 + 6,144,512 bytes before audio and video.
        /// </summary>
        static double TotalDVDSize(double duration, int audioBitrate, int videoBitrate, double frameRate, bool isPal, int filesCount)
        {
            int startFrames = isPal ? 15 : 18;

            double joinDur = (duration + (double)startFrames / frameRate / 2.0 * (double)filesCount); // seconds

            double frames = joinDur * frameRate / (double)startFrames;

            double sizeND = frames * 2048.0;

            double sizeD = 2048.0 * frames / 2.0;

            double durBytes = audioBitrate * joinDur / 8.0; // audio length
            double sizeN = (durBytes * 2048.0) / 2015.0;

            // video stream
            double sizeOfMovie = joinDur * frameRate;
            double Video = videoBitrate * joinDur / 8;
            double n2 = (sizeOfMovie * 2048.0) / 2015.0;
            double n5 = ((Video - sizeOfMovie) * 2048.0) / 2025.0;

            return (sizeND + sizeD + sizeN + n2 + n5);
        }

        /// <summary>
        /// Adds the menu estimate, using the same file count rule as UpdateDiscFormats, to the
        /// estimate for the joined tracks. The formats' bitrates must have been set by
        /// UpdateDiscFormats for the result to match what it planned.
        /// </summary>
        public double TotalDVDSize()
        {
            double sizeForMenu = TotalDVDSize(MenuDuration.TotalSeconds, _menuAudioFormat.Bitrate, _menuVideoFormat.Bitrate, _menuVideoFormat.FrameRate, Options.Instance.IsPAL, Math.Max(Track.Tracks.Count / 6, 1));

            return sizeForMenu + TotalDVDSize(SettingsBase.JoinDuration.TotalSeconds, AudioFormat.Bitrate, _videoFormat.Bitrate, _videoFormat. FrameRate, Options.Instance.IsPAL, Track.Tracks.Count);
        }
        /// <summary>
        /// Reverses TotalDVDSize. It subtracts the same group, audio and per-frame terms from
        /// totalSize and turns the remainder back from 2048/2025 scaling into video bytes. It then
        /// converts those bytes to bits per second over the padded duration. The result is capped
        /// at MaxDVDVideoBitrate and truncated to int.
        /// </summary>
        static int VideoBitrate(double duration, double totalSize, int audioBitrate, double frameRate, bool isPAL, int filesCount)
        {
            int startFrames = isPAL ? 15 : 18;


            double joinDur = (duration + (double)startFrames / frameRate / 2.0 * filesCount); // seconds

            double frames = joinDur * frameRate / (double)startFrames;

            double F_NAV = 1024.0 * 2.0 * frames;

            double Sd = 2048.0 * frames / 2.0;
            double Ka = audioBitrate * joinDur / 8.0;
            double Sa = (Ka * 2048.0) / 2015.0;

            double sizeOfMovie = joinDur * frameRate;
            double Sm = sizeOfMovie * 2048.0 / 2015.0;

            double Sv = totalSize - F_NAV - Sd - Sa - Sm;

            double Kv = Sv * 2025.0 / 2048.0;

            // Adds back the one byte per frame that TotalDVDSize takes away before its 2048/2025
            // scaling, so Rm is the total video byte count.
            double Rm = Kv + joinDur * frameRate;

            return (int)Math.Min(Rm * 8.0 / joinDur, MaxDVDVideoBitrate);
        }
        #endregion

        /// <summary>
        /// Rebuilds Drives from the burner's DVD device list, leaving out entries that begin with
        /// "#". When no real drive is stored and more than one device exists, the second device is
        /// chosen and given to the burner. DriveIndex points at the last listed drive whose name
        /// starts with CurrentDrive. An empty CurrentDrive matches every drive, so the last one is
        /// picked. When nothing matches, DriveIndex is set to the last index, which is -1 for an
        /// empty list. The statistics task is ended on both return paths.
        /// </summary>
        public override void FillDrives()
        {
            Guid gd = Common.StatisticLog.LogTaskStart(StatisticKeys.FillDrives);
            Drives = new List<string>();
            if (_burner == null)
            {
                _burner = DravotoBurner.CreateBurner();
            }

            List<string> drs = _burner.GetDevices(DravotoBurner.BurnProjectType.DVD);
            if (drs.Count == 0)
            {
                Common.StatisticLog.LogTaskEnd(gd);
                return;
            }

            if (string.IsNullOrEmpty(CurrentDrive))
            {
                CurrentDrive = "";
            }

            if (string.IsNullOrEmpty(CurrentDrive) || CurrentDrive.StartsWith("#"))
            {
                if (drs.Count() > 1)
                {
                    CurrentDrive = drs[1];
                    _burner.FoxBurner.BurnDevice = CurrentDrive;
                }
            }

            bool foundCurrent = false;

            for (short i = 0; i < drs.Count(); i++)
            {
                if (drs[i].StartsWith("#"))
                    continue;

                Drives.Add(drs[i]);

                if (drs[i].StartsWith(CurrentDrive))
                {
                    DriveIndex = Drives.Count - 1;
                    foundCurrent = true;
                }
            }

            if (!foundCurrent)
                DriveIndex = Drives.Count - 1;

            Common.StatisticLog.LogTaskEnd(gd);
        }

        #region Public Member Functions
        /// <summary>
        /// Recomputed on every read from the current joined duration and disc size.
        /// </summary>
        public override DiscSettings.DiscQualities DiscQuality
        {
            get
            {
                return CalculateDVDQuality(SettingsBase.JoinDuration, DVDSize);
            }
        }
        /// <summary>
        /// A standard disc rates under 5 h as Good, under 10 h as Econom, under 20 h as Bad, and
        /// otherwise CanNotWrite. Mini uses scaled limits of about 1.49 h and 2.98 h, then its own
        /// 5-hour cap. Double layer uses about 9.04 h and 18.09 h, then 38 h. Any other disc size
        /// is CanNotWrite.
        /// </summary>
        public static DiscSettings.DiscQualities CalculateDVDQuality(TimeSpan duration, VideoConverter.Models.DiscSettings.DiscSizes discSize)
        {
            switch (discSize)
            {
                case DiscSizes.DVDMini:
                    if (duration < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 5)) return DiscSettings.DiscQualities.Good;   // internal recommendation
                    if (duration < TimeSpan.FromHours((MiniDVDSize / StandardDVDSize) * 10)) return DiscSettings.DiscQualities.Econom;  // internal recommendation
                    if (duration < TimeSpan.FromHours(DVDMaxLengthMiniInHours)) return DiscSettings.DiscQualities.Bad;
                    return DiscSettings.DiscQualities.CanNotWrite;
                case DiscSizes.DVDStandard:
                    if (duration < TimeSpan.FromHours(5)) return DiscSettings.DiscQualities.Good;   // internal recommendation
                    if (duration < TimeSpan.FromHours(10)) return DiscSettings.DiscQualities.Econom;  // internal recommendation
                    if (duration < TimeSpan.FromHours(DVDMaxLengthStandardInHours)) return DiscSettings.DiscQualities.Bad;
                    return DiscSettings.DiscQualities.CanNotWrite;
                case DiscSizes.DVDDoubleLayer:
                    if (duration < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 5)) return DiscSettings.DiscQualities.Good;   // internal recommendation
                    if (duration < TimeSpan.FromHours((DoubleLayerDVDSize / StandardDVDSize) * 10)) return DiscSettings.DiscQualities.Econom;  // internal recommendation
                    if (duration < TimeSpan.FromHours(DVDMaxLengthDoubleLayerInHours)) return DiscSettings.DiscQualities.Bad;
                    return DiscSettings.DiscQualities.CanNotWrite;
                default:
                    return DiscSettings.DiscQualities.CanNotWrite;
            }
        }
        /// <summary>
        /// Pages are chaptersCount/6 + 1 with integer division, so 0 to 5 chapters give 1 page and
        /// 6 give 2. Simple and shade menus last 0.2 s per page, and photo-video menus last
        /// chapterDur per page. Types 0, 1 and anything unknown give zero.
        /// </summary>
        public static TimeSpan GetMenuDuration(int menuTypeIndex, int chaptersCount, TimeSpan chapterDur)
        {
            switch (menuTypeIndex)
            {
                case 0:
                //no menu
                    return TimeSpan.Zero;
                case 2:
                //2 simple menu
                case 4:
                //shade
                    return TimeSpan.FromSeconds((chaptersCount / 6 + 1) * 0.2);
                case 3:
                    //photo video
                    return TimeSpan.FromSeconds(chapterDur.TotalSeconds * (chaptersCount / 6 + 1));
                default:
                    return TimeSpan.Zero;
            }
        }
        #endregion

        /// <summary>
        /// Copies the first preset of the "MP4" group; LINQ's First throws if that group is empty.
        /// It relabels the copy as DVD, takes the audio codec from the current selection or
        /// "ac3_fixed", and limits the frame to 1920x1080.
        /// </summary>
        public override Preset LoadPreset()
        {
            _logger.Debug("LoadPreset function");
            Preset p = new Preset((from pr in ConverterCommon.Models.Presets.PresetsByGroup("MP4") select pr).First());
            p.GroupName = "DVD";
            if (AudioFormat != null)
            {
                p.Audio.CodecSTR = AudioFormat.CodecBSTR;
            }
            else
            {
                p.Audio.CodecSTR = "ac3_fixed";
            }

            p.Video.FrameRect.Width.Max = 1920;
            p.Video.FrameRect.Height.Max = 1080;

            return p;
        }

        #region private data
        /// <summary>
        /// Created in the constructor and recreated by UpdateDiscFormats if null. They hold the
        /// menu's format, which shares the codec, time base and aspect with the main video.
        /// </summary>
        FormatCodecVideo _menuVideoFormat;

        FormatCodecAudio _menuAudioFormat;
        #endregion
    }
}
