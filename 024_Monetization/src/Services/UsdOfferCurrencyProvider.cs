/*
 * Currency provider that returns USD for every offer, whatever the country.
 */
using Monetization.Payments;

namespace Monetization.Services
{
    public class UsdOfferCurrencyProvider : IOfferCurrencyProvider
    {
        public Currency GetCurrency()
        {
            return Currency.USD;
        }
    }
}
