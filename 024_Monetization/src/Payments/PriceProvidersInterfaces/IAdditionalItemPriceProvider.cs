namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface IAdditionalItemPriceProvider
    {
        decimal GetAdditionalItemPrice();
    }
}
