namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface IUnlimitedPriceProvider
    {
        decimal GetUnlimitedPrice();
    }
}
