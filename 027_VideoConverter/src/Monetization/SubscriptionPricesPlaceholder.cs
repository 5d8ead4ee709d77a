using Monetization.Payments.PriceProvidersInterfaces;

namespace VideoConverter.Monetization
{
    /// <summary>
    /// Placeholder for the vendor's Mega Pack prices, which the tree does not hold (FvcAdvancedSubscriptionPricesProviderWithTrial reads
    /// them from remote settings over DefaultPrices, neither of which is in the tree): every price and period is 0, every unit empty.
    /// </summary>
    public class SubscriptionPricesPlaceholder : ISubscriptionPricesProvider, ICrossedOutSubscriptionPricesProvider, IDiscountPriceProvider
    {
        public decimal GetShortPeriodPrice() => 0m;
        public decimal GetLongPeriodPrice() => 0m;
        public decimal GetUnlimitedPeriodPrice() => 0m;
        public decimal GetInitialShortPeriodPrice() => 0m;
        public decimal GetInitialLongPeriodPrice() => 0m;
        public int GetShortPeriodLength() => 0;
        public int GetLongPeriodLength() => 0;
        public string GetShortPeriodUnit() => string.Empty;
        public string GetLongPeriodUnit() => string.Empty;
        public decimal GetOneYearPrice() => 0m;
        public decimal GetCrossedOutShortPeriodPrice() => 0m;
        public decimal GetCrossedOutLongPeriodPrice() => 0m;
        public decimal GetCrossedOutUnlimitedPeriodPrice() => 0m;
        public decimal GetDiscountPrice() => 0m;
        public int GetDiscount() => 0;
    }
}
