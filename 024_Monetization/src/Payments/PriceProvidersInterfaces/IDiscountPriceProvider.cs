namespace Monetization.Payments.PriceProvidersInterfaces
{
    public interface IDiscountPriceProvider
    {
        decimal GetDiscountPrice();
        int GetDiscount();
    }
}
