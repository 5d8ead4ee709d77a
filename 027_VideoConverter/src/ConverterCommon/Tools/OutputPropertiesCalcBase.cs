using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Common.Presets;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using WelroTo;

namespace ConverterCommon.Tools
{
    /// <summary>
    /// Works out the output formats of a job for a settings page, on a worker for long track lists,
    /// and the shared output format rules (bitrates, audio format, property strings).
    /// </summary>
    public abstract class OutputPropertiesCalcBase
    {
        [Flags]
        public enum VideoPropType
        {
            Codec = 1,
            Res = 2,
            Fps = 4,
            Bitrate = 8,
            ThumbFrameSize = 16,
            NoAC3 = 32,
            Resolution = Res,
            NoAC3Audio = NoAC3,
            BitrateFramerate = Bitrate | Fps,
            Real = Codec | Res | Fps | Bitrate,
            Full = Real,
            All = Real
        }

        [Flags]
        public enum AudioPropType
        {
            Codec = 1,
            SampleRate = 2,
            Channels = 4,
            Bitrate = 8,
            Kbps = Bitrate,
            Full = Codec | SampleRate | Channels | Bitrate,
            All = Full
        }

        protected const int MaxSyncTracksCount = 10;

        protected readonly BackgroundWorker _calculator = new BackgroundWorker { WorkerSupportsCancellation = true };
        protected readonly SettingsBase _convertProperties;
        protected readonly List<Track> _tracks;
        protected readonly bool _useCuda;
        protected DispatcherTimer _calcTimer;
        protected bool _userCancel;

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

        protected abstract void CalcTimerTick(object sender, EventArgs e);

        public static int MinVideoBitrate(int width, int height, double framerate)
        {
            const double x1 = 0.000994186435778;
            const double k1 = 0.19499989879073;
            const double b1 = 0;

            double d = Math.Sqrt(width * height);
            double br = (x1 * d * d + k1 * d + b1) * 1000;
            int res = (int)br;
            if (framerate < 30)
            {
                double t = (framerate - 30) / 30;
                res = (int)((1 - Math.Pow(t, 2)) * br);
            }
            else if (framerate > 30)
            {
                double t = (framerate - 30) / 30;
                res = (int)((1 + Math.Pow(t, 2)) * br);
            }
            return res;
        }

        /// <summary>
        /// The preset's fixed bitrate, else one from the frame diagonal and rate; never below the curve
        /// minimum or the preset minimum.
        /// </summary>
        public static int OutputVideoBitrate(Preset preset, int width, int height, double framerate, bool useCuda)
        {
            int res = preset.Video.Bitrate.Value > 0
                ? preset.Video.Bitrate.Value
                : (int)(Math.Sqrt(width * width + height * height) * 2000 * Math.Sqrt(framerate / 24f));
            return Math.Max(Math.Max(MinVideoBitrate(width, height, framerate), preset.Video.Bitrate.Min), res);
        }

        /// <summary>
        /// The output audio of a source's audio under a preset: null when either has none. Each value is
        /// the preset's, else the source's, else the default, kept within the preset's limits.
        /// </summary>
        public static FormatCodecAudio OutputFormatAudio(Preset preset, FormatCodecAudio inputFormatAudio)
        {
            if (inputFormatAudio == null || preset.Audio == null)
                return null;

            var output = new FormatCodecAudio();
            if (!string.IsNullOrEmpty(preset.Audio.CodecSTR))
                output.CodecBSTR = preset.Audio.CodecSTR;
            else if (inputFormatAudio.CodecID != FM_CodecID.FM_CODEC_ID_NONE)
                output.CodecID = inputFormatAudio.CodecID;
            else
                output.CodecBSTR = "libmp3lame";
            if (!string.IsNullOrWhiteSpace(inputFormatAudio.Language))
                output.Language = inputFormatAudio.Language;

            output.Channels = OutputValue(preset.Audio.Channels, inputFormatAudio.Channels, 2);
            output.SampleRate = OutputValue(preset.Audio.SampleRate, inputFormatAudio.SampleRate, 48000);
            output.SampleFormat = inputFormatAudio.SampleFormat;
            int channelFactor = output.Channels == 6 ? 4 : output.Channels == 8 ? 5 : Math.Min(Math.Max(output.Channels, 1), 2);
            output.Bitrate = OutputValue(preset.Audio.Bitrate, 0, (int)(channelFactor * 2.5 * output.SampleRate));
            return output;
        }

        private static int OutputValue(PresetProperty<int> property, int inputValue, int defaultValue)
        {
            int value = property.Value > 0 ? property.Value : inputValue > 0 ? inputValue : defaultValue;
            if (property.Min > 0)
                value = Math.Max(property.Min, value);
            if (property.Max > 0)
                value = Math.Min(property.Max, value);
            return value;
        }

        public static string VideoPropsString(FormatCodecVideo format, VideoPropType type)
        {
            var parts = new List<string>();
            if ((type & VideoPropType.Codec) != 0 && !string.IsNullOrEmpty(format.CodecBSTR))
                parts.Add(format.CodecBSTR);
            if ((type & (VideoPropType.Res | VideoPropType.ThumbFrameSize)) != 0)
                parts.Add(format.Width + "x" + format.Height);
            if ((type & VideoPropType.Fps) != 0 && format.TimeBaseNum > 0)
                parts.Add(Math.Round((double)format.TimeBaseDen / format.TimeBaseNum, 2) + " fps");
            if ((type & VideoPropType.Bitrate) != 0 && format.Bitrate > 0)
                parts.Add(format.Bitrate / 1000 + " kbps");
            return string.Join(", ", parts);
        }

        public static string AudioPropsString(FormatCodecAudio format, AudioPropType type)
        {
            if (format == null)
                return Common.QuavaLia.NoAudio;
            var parts = new List<string>();
            if ((type & AudioPropType.Codec) != 0 && !string.IsNullOrEmpty(format.CodecBSTR))
                parts.Add(format.CodecBSTR);
            if ((type & AudioPropType.SampleRate) != 0)
                parts.Add(format.SampleRate / 1000d + " kHz");
            if ((type & AudioPropType.Channels) != 0)
                parts.Add(format.Channels + " ch");
            if ((type & AudioPropType.Bitrate) != 0 && format.Bitrate > 0)
                parts.Add(format.Bitrate / 1000 + " kbps");
            return string.Join(", ", parts);
        }

        protected static string OutputAudioProperties(Preset preset, FormatCodecAudio inputFormatAudio, AudioPropType type, out FormatCodecAudio outputFormatAudio)
        {
            outputFormatAudio = OutputFormatAudio(preset, inputFormatAudio);
            return AudioPropsString(outputFormatAudio, type);
        }
    }
}
