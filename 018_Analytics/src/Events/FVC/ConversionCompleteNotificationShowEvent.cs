/*
 * Event carrying a format, a file count, and optionally a preset name and an FFmpeg parameter
 * flag. Every constructor chains to the first, so filesCount defaults to 1. PresetName stays null
 * unless the third constructor is used.
 */
namespace Analytics.Events.FVC
{
    public class ConversionCompleteNotificationShowEvent : IEvent
    {
        public ConversionCompleteNotificationShowEvent(string format, int filesCount = 1)
        {
            Format = format;
            FilesCount = filesCount;
        }

        public ConversionCompleteNotificationShowEvent(
            string format,
            AnaylticsParameterFFMPEG ffmpegParameter,
            int filesCount = 1)
            : this(format, filesCount)
        {
            ParameterFfmpeg = ffmpegParameter;
        }

        public ConversionCompleteNotificationShowEvent(
            string format,
            string presetName,
            AnaylticsParameterFFMPEG ffmpegParameter,
            int filesCount = 1)
            : this(format, filesCount)
        {
            PresetName = presetName;
            ParameterFfmpeg = ffmpegParameter;
        }

        public string Format { get; }
        public int FilesCount { get; }
        public string PresetName { get; }

        /// <summary>
        /// Stays Old unless a constructor taking ffmpegParameter overrides it; for example, ("mp4")
        /// gives Old with FilesCount 1.
        /// </summary>
        public AnaylticsParameterFFMPEG ParameterFfmpeg { get; } = AnaylticsParameterFFMPEG.Old;
    }
}
