/*
 * Event carrying a format, a file count, and optionally a preset name and an FFmpeg parameter
 * flag. Four constructors cover every combination of the optional pair and all chain to the first.
 * As a result, FilesCount defaults to 1 and PresetName stays null unless it is passed.
 */
namespace Analytics.Events.FVC
{
    public class ConversionWindowShowEvent : IEvent
    {
        public ConversionWindowShowEvent(string format, int filesCount = 1)
        {
            Format = format;
            FilesCount = filesCount;
        }

        public ConversionWindowShowEvent(string format, string presetName, int filesCount = 1)
            : this(format, filesCount)
        {
            PresetName = presetName;
        }

        public ConversionWindowShowEvent(
            string format,
            AnaylticsParameterFFMPEG ffmpegParameter,
            int filesCount = 1)
            : this(format, filesCount)
        {
            ParameterFfmpeg = ffmpegParameter;
        }

        public ConversionWindowShowEvent(
            string format,
            string presetName,
            AnaylticsParameterFFMPEG ffmpegParameter,
            int filesCount = 1)
            : this(format, filesCount)
        {
            PresetName = presetName;
            ParameterFfmpeg = ffmpegParameter;
        }

        public string PresetName { get; }
        public string Format { get; }
        public int FilesCount { get; }

        /// <summary>
        /// Old is the default, and only the two constructors taking ffmpegParameter replace it; for
        /// example, ("avi", "HD") keeps Old.
        /// </summary>
        public AnaylticsParameterFFMPEG ParameterFfmpeg { get; } = AnaylticsParameterFFMPEG.Old;
    }
}
