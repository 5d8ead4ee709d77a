using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Common.Presets;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using NLog;
using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The output formats a preset gives for a source, and their description for the progress rows.
    /// </summary>
    public class OutputPropertiesCalcBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        [Flags]
        public enum VideoPropType
        {
            Res = 1, Fps = 2, Bitrate = 4, Codec = 8, All = Res | Fps | Bitrate | Codec,
            ThumbFrameSize = 16, NoAC3 = 32, Resolution = Res, NoAC3Audio = NoAC3, BitrateFramerate = Bitrate | Fps, Real = All, Full = All
        }

        [Flags]
        public enum AudioPropType
        {
            Bitrate = 1, SampleRate = 2, Channels = 4, Codec = 8, All = Bitrate | SampleRate | Channels | Codec, Kbps = Bitrate, Full = All
        }

        protected const int MaxSyncTracksCount = 10;

        protected readonly BackgroundWorker _calculator = new BackgroundWorker { WorkerSupportsCancellation = true };
        protected readonly SettingsBase _convertProperties;
        protected readonly List<Track> _tracks;
        protected readonly bool _useCuda;
        protected DispatcherTimer _calcTimer;
        protected bool _userCancel;

        public OutputPropertiesCalcBase()
        {
        }

        /// <summary>
        /// A settings page's calculation of the output formats of the tracks (on the worker for long lists).
        /// </summary>
        protected OutputPropertiesCalcBase(SettingsBase convertProperties, List<Track> tracks, bool useCuda)
        {
            _convertProperties = convertProperties;
            _tracks = tracks;
            _useCuda = useCuda;
        }

        public Action CalculationFinished;

        public string PropertiesString { get; protected set; }

        public string VideoProperties { get; protected set; }

        public string AudioProperties { get; protected set; }

        /// <summary>
        /// A calculation runs, or waits on its timer to run.
        /// </summary>
        public bool IsBusy => _calculator.IsBusy || (_calcTimer != null && _calcTimer.IsEnabled);

        public void CancelCalculation()
        {
            if (!_calculator.IsBusy)
                return;
            _userCancel = true;
            _calculator.CancelAsync();
        }

        protected void ClearOutputProperties()
        {
            PropertiesString = VideoProperties = AudioProperties = string.Empty;
        }

        protected void SetTimer()
        {
            if (_calcTimer == null)
            {
                _calcTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                _calcTimer.Tick += CalcTimerTick;
            }
            _calcTimer.Start();
        }

        protected virtual void CalcTimerTick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Caps the video bitrate at maxVideoBitrate (the preset maximum when 0); returns the bitrate, 0 without video.
        /// </summary>
        public static int CorrectVideoBitrate(Preset preset, FormatCodecVideo outputFormatVideo, FormatCodecAudio outputFormatAudio, TimeSpan duration,
            SizeEstimator estimator, bool useCuda, int maxVideoBitrate = 0)
        {
            if (outputFormatVideo == null)
                return 0;
            if (maxVideoBitrate == 0)
                maxVideoBitrate = preset.Video.Bitrate.Max;
            if (maxVideoBitrate > 0 && outputFormatVideo.Bitrate > maxVideoBitrate)
                outputFormatVideo.Bitrate = maxVideoBitrate;
            return outputFormatVideo.Bitrate;
        }

        public static int MinVideoBitrate(int width, int height, double framerate)
        {
            const double x1 = 0.000994186435778;
            const double k1 = 0.19499989879073;
            const double b1 = 0;

            double d = Math.Sqrt(width * height);
            double br = (x1 * d * d + k1 * d + b1) * 1000;
            int res = (int)br;
            if (framerate < 30)
                res = (int)((1 - Math.Pow((framerate - 30) / 30, 2)) * br);
            else if (framerate > 30)
                res = (int)((1 + Math.Pow((framerate - 30) / 30, 2)) * br);
            return res;
        }

        /// <summary>
        /// The allowed rate closest to origValue within [minValue, maxValue] (an exact match first); none allowed keeps origValue.
        /// </summary>
        public static FrameRateStruct OutputFrameRate(List<FrameRateStruct> possibleValues, FrameRateStruct origValue, double minValue = 0, double maxValue = 0)
        {
            if (possibleValues == null || possibleValues.Count == 0)
                return origValue;

            var ratesList = new List<FrameRateStruct>(possibleValues);
            ratesList.Sort();
            var resFrameRate = ratesList[0];
            for (int i = 0; i < ratesList.Count; i++)
            {
                if (ratesList[i].Quotient < minValue)
                {
                    resFrameRate = origValue;
                }
                else
                {
                    if (ratesList[i].Quotient > maxValue && maxValue > 0)
                        break;

                    resFrameRate = ratesList[i];
                    if (ratesList[i].TimeDen == origValue.TimeDen && ratesList[i].TimeNum == origValue.TimeNum)
                        break;
                    // the first rate above the original ends the search; the lower neighbour wins when closer
                    if (ratesList[i].Quotient > origValue.Quotient)
                    {
                        if (i > 0 && ratesList[i].Quotient - origValue.Quotient > origValue.Quotient - ratesList[i - 1].Quotient
                            && minValue < ratesList[i - 1].Quotient)
                            resFrameRate = ratesList[i - 1];
                        break;
                    }
                }
            }

            return resFrameRate;
        }

        /// <summary>
        /// The preset's fixed bitrate, else one from the frame diagonal and rate; never below the curve minimum or the preset minimum.
        /// </summary>
        public static int OutputVideoBitrate(Preset preset, int width, int height, double framerate, bool useCuda)
        {
            int res = preset.Video.Bitrate.Value > 0
                ? preset.Video.Bitrate.Value
                : (int)(Math.Sqrt(width * width + height * height) * 2000 * Math.Sqrt(framerate / 24f));
            return Math.Max(Math.Max(MinVideoBitrate(width, height, framerate), preset.Video.Bitrate.Min), res);
        }

        protected static string OutputAudioProperties(Preset preset, FormatCodecAudio sourceFormat, AudioPropType types, out FormatCodecAudio outputFormat)
        {
            outputFormat = OutputFormatAudio(preset, sourceFormat);
            return outputFormat == null ? Common.QuavaLia.NoAudio : AudioPropsString(outputFormat, types);
        }

        /// <summary>
        /// A preset value, or when it is zero the source's value kept within the preset's Min and Max.
        /// </summary>
        public static int PresetValue(PresetProperty<int> property, int sourceValue)
        {
            if (property.Value != 0)
                return property.Value;
            int value = sourceValue;
            if (property.Min != 0 && value < property.Min)
                value = property.Min;
            if (property.Max != 0 && value > property.Max)
                value = property.Max;
            return value;
        }

        /// <summary>
        /// The preset's frame for a source of this size: its fixed size, or the source's size scaled
        /// down (aspect kept, even numbers) to fit the preset's maximum.
        /// </summary>
        public static void OutputWidthHeight(Preset preset, int sourceWidth, int sourceHeight, ref int width, ref int height, bool useCuda = false)
        {
            FrameRect rect = preset.Video.FrameRect;
            if (rect.Width.Value != 0 && rect.Height.Value != 0)
            {
                width = rect.Width.Value;
                height = rect.Height.Value;
                return;
            }
            double scale = 1;
            if (rect.Width.Max != 0 && sourceWidth > rect.Width.Max)
                scale = Math.Min(scale, (double)rect.Width.Max / sourceWidth);
            if (rect.Height.Max != 0 && sourceHeight > rect.Height.Max)
                scale = Math.Min(scale, (double)rect.Height.Max / sourceHeight);
            width = (int)(sourceWidth * scale) / 2 * 2;
            height = (int)(sourceHeight * scale) / 2 * 2;
        }

        public static FormatCodecVideo OutputFormatVideo(Preset preset, FormatCodecVideo sourceFormat)
        {
            int width = 0, height = 0;
            OutputWidthHeight(preset, sourceFormat?.Width ?? 0, sourceFormat?.Height ?? 0, ref width, ref height);
            var format = new FormatCodecVideo
            {
                CodecBSTR = preset.Video.CodecProfile,
                Width = width,
                Height = height,
                Bitrate = PresetValue(preset.Video.Bitrate, sourceFormat?.Bitrate ?? 0)
            };
            FrameRateStruct rate = preset.Video.FrameRate.Value;
            double frameRate = rate.TimeDen != 0 ? (double)rate.TimeNum / rate.TimeDen : sourceFormat?.FrameRate ?? 0;
            if (preset.Video.FrameRate.Max > 0 && frameRate > preset.Video.FrameRate.Max)
                frameRate = preset.Video.FrameRate.Max;
            format.FrameRate = frameRate;
            return format;
        }

        /// <summary>
        /// The preset's video with its codec options (pass count); none for audio-only output (MP3).
        /// </summary>
        public static FormatCodecVideo OutputFormatVideo(Preset preset, VideoCodecPreset codecPreset, FormatCodecVideo sourceFormat, string format, bool useCuda)
        {
            if (format == "MP3")
                return null;
            FormatCodecVideo video = OutputFormatVideo(preset, sourceFormat);
            if (codecPreset != null && codecPreset.PassCount > 0)
                video.PassCount = codecPreset.PassCount;
            return video;
        }

        public static FormatCodecAudio OutputFormatAudio(Preset preset, FormatCodecAudio sourceFormat)
        {
            if (sourceFormat == null || preset.Audio == null)
                return null;
            return new FormatCodecAudio
            {
                CodecBSTR = preset.Audio.CodecSTR,
                Bitrate = PresetValue(preset.Audio.Bitrate, sourceFormat?.Bitrate ?? 0),
                SampleRate = PresetValue(preset.Audio.SampleRate, sourceFormat?.SampleRate ?? 0),
                Channels = PresetValue(preset.Audio.Channels, sourceFormat?.Channels ?? 0)
            };
        }

        /// <summary>
        /// E.g. "1280x720, 30 fps, 2500 kbps".
        /// </summary>
        public static string VideoPropsString(FormatCodecVideo format, VideoPropType types)
        {
            if (format == null)
                return string.Empty;
            var parts = new List<string>();
            if ((types & VideoPropType.Codec) != 0 && !string.IsNullOrEmpty(format.CodecBSTR))
                parts.Add(format.CodecBSTR);
            if ((types & VideoPropType.Res) != 0)
                parts.Add(format.Width + "x" + format.Height);
            if ((types & VideoPropType.Fps) != 0)
                parts.Add(Math.Round(format.FrameRate, 2) + " fps");
            if ((types & VideoPropType.Bitrate) != 0)
                parts.Add(format.Bitrate / 1000 + " kbps");
            return string.Join(", ", parts);
        }

        /// <summary>
        /// E.g. "128 kbps, 44100 Hz, 2 ch".
        /// </summary>
        public static string AudioPropsString(FormatCodecAudio format, AudioPropType types)
        {
            if (format == null)
                return string.Empty;
            var parts = new List<string>();
            if ((types & AudioPropType.Codec) != 0 && !string.IsNullOrEmpty(format.CodecBSTR))
                parts.Add(format.CodecBSTR);
            if ((types & AudioPropType.Bitrate) != 0)
                parts.Add(format.Bitrate / 1000 + " kbps");
            if ((types & AudioPropType.SampleRate) != 0)
                parts.Add(format.SampleRate + " Hz");
            if ((types & AudioPropType.Channels) != 0)
                parts.Add(format.Channels + " ch");
            return string.Join(", ", parts);
        }

        public static void TraceWriteFormatVideo(FormatCodecVideo format)
        {
            _logger.Info("Video: " + VideoPropsString(format, VideoPropType.All));
        }

        public static void TraceWriteFormatAudio(FormatCodecAudio format)
        {
            _logger.Info("Audio: " + AudioPropsString(format, AudioPropType.All));
        }
    }
}
