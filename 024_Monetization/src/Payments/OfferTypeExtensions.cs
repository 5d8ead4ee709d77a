namespace Monetization.Payments
{
    public static class OfferTypeExtensions
    {
        /// <summary>
        /// Offers that renew after their first period.
        /// </summary>
        public static bool IsSubscription(this OfferType offerType)
        {
            switch (offerType)
            {
                case OfferType.Annual:
                case OfferType.AutoRebillingSubscriptionIntroductionPriceMatching:
                case OfferType.AutoRebillingSubscriptionIntroductionPriceNotMatching:
                case OfferType.DiscountSubscription:
                case OfferType.FlashSubscription:
                case OfferType.Monthly:
                case OfferType.SixMonth:
                case OfferType.SixMonths:
                case OfferType.Subscription:
                case OfferType.SubscriptionWeekly:
                case OfferType.Trial:
                case OfferType.TrialWithRetryingPayment:
                case OfferType.TrialWithoutRetryingPayment:
                case OfferType.Weekly:
                case OfferType.Yearly:
                    return true;
                default:
                    return false;
            }
        }
    }
}
