namespace Monetization.Payments
{
    /// <summary>
    /// The form of an offer: period, trial or one-time payment.
    /// </summary>
    public enum OfferType
    {
        NotDefined,
        Annual,
        AutoRebillingSubscriptionIntroductionPriceMatching,
        AutoRebillingSubscriptionIntroductionPriceNotMatching,
        DiscountSubscription,
        ExitOffer,
        FlashLifetime,
        FlashSubscription,
        InstallmentMultiDevice,
        LifeTime,
        Lifetime,
        LimitedAvailabilityOneTimePayment,
        Monthly,
        Offerwall,
        OneTimeMultiDevice,
        OneTimePayment,
        SixMonth,
        SixMonths,
        SmartTrial,
        Subscription,
        SubscriptionWeekly,
        Trial,
        TrialWithRetryingPayment,
        TrialWithoutRetryingPayment,
        Weekly,
        Yearly
    }
}
