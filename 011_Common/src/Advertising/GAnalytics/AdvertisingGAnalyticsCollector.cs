using GAnalytics.GAnalytics;

namespace Common.Advertising.GAnalytics
{
    /// <summary>
    /// Makes the delayed collectors of the advertising shown in a window, over the program's collector.
    /// </summary>
    public class AdvertisingGAnalyticsCollector
    {
        private readonly IGAnalyticsCollector _collector;

        public AdvertisingGAnalyticsCollector(IGAnalyticsCollector collector)
        {
            _collector = collector;
        }

        public DelayedGAnalyticsCollector CreateForConversion()
        {
            return new DelayedGAnalyticsCollector(_collector);
        }

        public DelayedGAnalyticsCollector CreateForGoldPackOnConversion()
        {
            return new DelayedGAnalyticsCollector(_collector);
        }
    }
}
