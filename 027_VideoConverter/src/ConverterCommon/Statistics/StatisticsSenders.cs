namespace ConverterCommon.Statistics
{
    /// <summary>
    /// The statistics channels; a collector sends its message under the channel's name.
    /// </summary>
    public class StatisticsSenders
    {
        public static StatisticsSenders Instance { get; } = new StatisticsSenders();

        public StatisticsSenders()
        {
        }

        /// <summary>
        /// The channels are the same in every environment.
        /// </summary>
        public StatisticsSenders(Common.Tools.IEnvironmentProvider environmentProvider)
        {
        }

        public string Conversion { get; } = "Conversion";

        public string GoldPack { get; } = "GoldPack";
    }
}
