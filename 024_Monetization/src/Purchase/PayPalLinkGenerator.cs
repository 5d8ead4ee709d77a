/*
 * Builds a PayPal payment link. The product is mapped to a store product id, and the price,
 * application culture, currency code and injected environment provider go to a server-supplied
 * payment object. That object then receives the session GUID and generates the URL.
 */
using System;

using Common;
using Common.Tools.Monetization;
using Common.Models;
using Common.Extensions;

namespace Monetization.Purchase
{
    public class PayPalLinkGenerator : ILinkGenerator
    {
        private readonly IEnvironmentProvider _environmentProvider;

        public PayPalLinkGenerator(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            // The culture comes from the ApplicationSettings singleton, not from the payment info.
            var p = new ServerSuppliedPayPalPaymentWithAnalytics(GetProductId(paymentInfo.Offer.Product), paymentInfo.Offer.Price, ApplicationSettings.Instance.Culture, null, _environmentProvider, paymentInfo.Offer.Currency.ToCurrencyCode());
			p.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
			return p.GenerateLink();
        }

        /// <summary>
        /// Covers both infinite pack and mega pack products. Unknown throws
        /// InvalidOperationException, and any unlisted value throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetProductId(Products product)
        {
            switch (product)
            {
				case Products.InfinitePackUnlimited:
					return "dravotoaudioconverterinfinitepackunlimited";
				case Products.InfinitePackOneYear:
					return "dravotoaudioconverterinfinitepack1year";
				case Products.MegaPackUnlimited:
					return "dravotovideoconvertermegapackunlimited";
				case Products.MegaPackOneYear:
					return "dravotovideoconvertermegapack1year";
				case Products.Unknown:
					throw new InvalidOperationException("Unknown product");
				default:
					throw new ArgumentOutOfRangeException();
            }
        }
    }
}
