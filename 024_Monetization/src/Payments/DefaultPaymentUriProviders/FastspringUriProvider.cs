using System;

namespace Monetization.Payments.DefaultPaymentUriProviders
{
    /// <summary>
    /// The FastSpring product page of the payment's product, priced in the offer currency.
    /// </summary>
    public class FastspringUriProvider : IUriProvider
    {
        private readonly IOfferCurrencyProvider _currencyProvider;
        private readonly Uri _storeUri;

        public FastspringUriProvider(IOfferCurrencyProvider currencyProvider, Uri storeUri)
        {
            _currencyProvider = currencyProvider;
            _storeUri = storeUri;
        }

        public Uri ProvideUri(PaymentQueryParametersModel parameters)
        {
            parameters.Currency = _currencyProvider.GetCurrency().ToCurrencyCode();
            return new DefaultUriProvider(new Uri(_storeUri, parameters.ProductName)).ProvideUri(parameters);
        }
    }
}
