namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface ITrialPricesProvider
    {
        decimal GetInitialTrialPeriodPrice();
        decimal GetTrialPeriodPrice();
        int GetTrialPeriodLength();
        string GetTrialPeriodUnit();
    }
}
