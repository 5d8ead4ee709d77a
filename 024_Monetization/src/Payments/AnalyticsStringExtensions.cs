namespace Monetization.Payments
{
    /// <summary>
    /// Names of the offer values as the analytics events carry them.
    /// </summary>
    public static class AnalyticsStringExtensions
    {
        public static string ToAnalyticsString(this PackType packType) => packType.ToString();

        public static string ToAnalyticsString(this OfferType offerType) => offerType.ToString();

        public static string ToUserBehaviorAnalyticsString(this OfferType offerType) => offerType.ToString();

        public static string ToUserBehaviorAnalyticsString(this Products product, PackType packType) => $"{packType}_{product}";

        public static string ToAnalyticsString(this MegaPackPurchaseFormSource source) => source.ToString();

        public static string ToAnalyticsString(this FvdPremiumPackPurchaseFormSource source) => source.ToString();

        public static string ToAnalyticString(this OfferwallTunnel tunnel) => tunnel.ToString();
    }
}
