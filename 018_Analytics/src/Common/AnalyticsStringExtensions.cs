namespace Analytics.Common
{
    public static class AnalyticsStringExtensions
    {
        public static string ToAnalyticsString(this AddedItemType type) => type.ToString();

        public static string ToAnalyticsString(this Way way) => way.ToString();
    }
}
