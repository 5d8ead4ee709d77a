namespace Monetization.Payments
{
    /// <summary>
    /// Currency of an offer's prices.
    /// </summary>
    public enum Currency
    {
        USD,
        EUR
    }
}
