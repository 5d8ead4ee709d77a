using System;
using Common.Presets;
using Common.Tools;
using WelroTo;

namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Settings of the chosen output format. What all formats share is static: the registry key
    /// they are kept in, the chosen format and whether an existing output file is overwritten.
    /// </summary>
    public abstract class SettingsBase : ISettings
    {
        public static IRegedit Regedit { get; set; }

        public static bool RewriteExistenedFile { get; set; }

        public static string CurrentFormat { get; set; }

        public static TimeSpan JoinDuration
        {
            get { return SizeEstimator.TotalDuration; }
        }

        public static TimeSpan TotalDuration
        {
            get { return SizeEstimator.TotalDuration; }
        }

        public virtual string Format { get; protected set; }

        public abstract Preset LoadPreset();

        /// <summary>
        /// Bytes of an output with this audio format and video bitrate (bits per second) for this long.
        /// </summary>
        public static long FileSize(FormatCodecAudio audioFormat, int videoBitrate, TimeSpan duration)
        {
            return new SizeEstimator().FileSize(audioFormat, videoBitrate, duration);
        }
    }
}
