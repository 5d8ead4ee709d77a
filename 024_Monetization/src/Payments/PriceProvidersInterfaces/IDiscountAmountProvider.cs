namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface IDiscountAmountProvider
    {
        decimal GetDiscountAmount();
    }
}
