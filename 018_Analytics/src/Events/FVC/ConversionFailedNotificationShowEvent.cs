/*
 * Event carrying a format and, optionally, a preset name and an FFmpeg parameter flag. The four
 * constructors cover each combination and all chain to the format-only one. PresetName is null
 * unless given, and its public setter lets it change after construction.
 */
namespace Analytics.Events.FVC
{
    public class ConversionFailedNotificationShowEvent : IEvent
    {
        public ConversionFailedNotificationShowEvent(string format)
        {
            Format = format;
        }

        public ConversionFailedNotificationShowEvent(string format, string presetName)
            : this(format)
        {
            PresetName = presetName;
        }

        public ConversionFailedNotificationShowEvent(
            string format,
            AnaylticsParameterFFMPEG ffmpegParameter)
            : this(format)
        {
            ParameterFfmpeg = ffmpegParameter;
        }

        public ConversionFailedNotificationShowEvent(
            string format,
            string presetName,
            AnaylticsParameterFFMPEG ffmpegParameter)
            : this(format)
        {
            PresetName = presetName;
            ParameterFfmpeg = ffmpegParameter;
        }

        public string Format { get; }
        public string PresetName { get; set; }

        /// <summary>
        /// Defaults to Old when no ffmpegParameter is passed.
        /// </summary>
        public AnaylticsParameterFFMPEG ParameterFfmpeg { get; } = AnaylticsParameterFFMPEG.Old;
    }
}
