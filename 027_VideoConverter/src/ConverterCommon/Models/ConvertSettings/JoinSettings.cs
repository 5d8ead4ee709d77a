using WelroTo;

namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Whether the tracks are joined into one output, and that output's title and formats.
    /// </summary>
    public class JoinSettings
    {
        public static bool Join { get; set; }

        public static JoinSettings Instance { get; } = new JoinSettings();

        /// <summary>
        /// How a joined job is logged; a batch job logs "Batch".
        /// </summary>
        public static string StatisticJoinWay
        {
            get { return "Join"; }
        }

        public string Title { get; set; }

        public FormatCodecVideo OutputVideoFormat { get; set; }

        public FormatCodecAudio OutputAudioFormat { get; set; }
    }
}
