namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface ICrossedOutSubscriptionPricesProvider
    {
        decimal GetCrossedOutShortPeriodPrice();
        decimal GetCrossedOutLongPeriodPrice();
        decimal GetCrossedOutUnlimitedPeriodPrice();
    }
}
