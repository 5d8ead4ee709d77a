namespace Monetization.Payments
{
    /// <summary>
    /// A pack's discounted price and its discount in percent.
    /// </summary>
    public interface IDiscountPackProvider
    {
        double GetDiscountPrice();
        int GetDiscount();
    }
}
