namespace Monetization.Payments
{
    public interface IOfferCurrencyProvider
    {
        Currency GetCurrency();
    }
}
