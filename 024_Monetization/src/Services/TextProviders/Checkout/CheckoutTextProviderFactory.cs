/*
 * Picks a shared checkout text provider from the offer's product. The listed trial and discount
 * products get the one-week trial text, and the listed monthly and annual plans get
 * MonthSubscription. Every other product falls to Lifetime. Business is never returned here. A
 * null offer throws when its Product is read.
 */
using Monetization.Payments;

namespace Monetization.Services.TextProviders.Checkout
{
    public class CheckoutTextProviderFactory : ICheckoutTextProviderFactory
    {
        public ICheckoutTextProvider GetTextProvider(IOffer offer)
        {
            switch (offer.Product)
            {
                case Products.TrialAppearingAfterLagomShown:
                case Products.OneMonthLagomDiscount:
                case Products.TwoMonthsLagomDiscount:
                case Products.TrialDiscount35Week:
                case Products.SubscriptionDiscount35Week:
                case Products.LifetimeDiscount35Week:
                case Products.TrialLifetime35Week:
                    return CheckoutTextProvider.OneWeekTrial;
                case Products.Monthly25:
                case Products.Annual25:
                case Products.Annual49:
                case Products.Monthly49:
                case Products.Annual99:
                    return CheckoutTextProvider.MonthSubscription;
                default:
                    return CheckoutTextProvider.Lifetime;
            }
        }
    }
}
