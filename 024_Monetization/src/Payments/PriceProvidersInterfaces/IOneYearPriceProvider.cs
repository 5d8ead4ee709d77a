namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface IOneYearPriceProvider
    {
        decimal GetOneYearPrice();
    }
}
