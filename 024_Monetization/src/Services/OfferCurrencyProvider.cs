/*
 * Picks the offer currency from a country code. The code is matched once, at construction, against
 * a fixed list, ignoring case. Countries in the list get EUR and all others get USD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Monetization.Payments;

namespace Monetization.Services
{
    public class OfferCurrencyProvider : IOfferCurrencyProvider
    {
        public OfferCurrencyProvider( string countryCode )
        {
            // Field initializers run before this body, so the list is already filled. For example,
            // "de" matches "DE" and gives EUR, while "US" or a null code matches nothing and gives
            // USD.
            _isEuroCountry = _euroCountries.Any( x => x.Equals( countryCode, StringComparison.InvariantCultureIgnoreCase ) );
        }

        public Currency GetCurrency()
        {
            return _isEuroCountry ? Currency.EUR : Currency.USD;
        }

        private readonly bool _isEuroCountry;

        /// <summary>
        /// Two-letter codes compared exactly, apart from case. Any other format, such as a full
        /// country name, falls through to USD.
        /// </summary>
        private readonly IEnumerable<string> _euroCountries = new List<string>
        {
            "AT",
            "BE",
            "DE",
            "GR",
            "IE",
            "ES",
            "IT",
            "CY",
            "LV",
            "LT",
            "LU",
            "MT",
            "NL",
            "PT",
            "SK",
            "SI",
            "FI",
            "FR",
            "EE",
            "CH",
            "DK",
            "NO",
            "PL",
            "TW"
        };
    }
}
