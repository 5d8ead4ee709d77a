namespace ConverterCommon.Statistics
{
    /// <summary>
    /// The statistics channels; a collector sends its message under the channel's name.
    /// </summary>
    public class StatisticsSenders
    {
        public static StatisticsSenders Instance { get; } = new StatisticsSenders();

        public string Conversion { get; } = "Conversion";
    }
}
