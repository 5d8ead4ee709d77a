using Common.Tools;

namespace Common.Statistics
{
    /// <summary>
    /// The statistics channels of the common parts; a collector sends its message under the channel's name.
    /// </summary>
    public class CommonStatisticsSenders
    {
        public static CommonStatisticsSenders Instance { get; } = new CommonStatisticsSenders();

        /// <summary>
        /// The channel is the same in every environment and for every user.
        /// </summary>
        public string GetAdvertising(IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings)
        {
            return "Advertising";
        }
    }
}
