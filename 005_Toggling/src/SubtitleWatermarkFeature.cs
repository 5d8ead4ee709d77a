using System.Data.SqlClient;

namespace Toggling
{
    /// <summary>
    /// toggle the subtitle watermark feature
    /// </summary>
    public class SubtitleWatermarkFeature : CommandLineBasedIncompleteFeature
    {
        /// <summary>
        /// The name passed to the base is a literal copy of this class name.
        /// </summary>
        public SubtitleWatermarkFeature() : base("SubtitleWatermarkFeature") { }
    }
}
