namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface ISubscriptionPricesProvider
    {
        decimal GetShortPeriodPrice();
        decimal GetLongPeriodPrice();
        decimal GetUnlimitedPeriodPrice();
        decimal GetInitialShortPeriodPrice();
        decimal GetInitialLongPeriodPrice();
        int GetShortPeriodLength();
        int GetLongPeriodLength();
        string GetShortPeriodUnit();
        string GetLongPeriodUnit();
        decimal GetOneYearPrice();
    }
}
