namespace Monetization.Payments
{
    /// <summary>
    /// A pack's one-year and unlimited prices.
    /// </summary>
    public interface IPackTwoPricesProvider
    {
        double GetUnlimitedPrice();
        double GetOneYearPrice();
    }
}
