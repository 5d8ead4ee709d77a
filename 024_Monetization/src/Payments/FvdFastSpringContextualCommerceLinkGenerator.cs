/*
 * Builds a direct contextual-commerce payment link for video-downloader and converter premium
 * packs. The store product id comes from this class's own switch rather than the canonical
 * mapping, and the discount is always zero. A uri provider is created on each call from the
 * environment provider held since construction. The payment session guid is set on the payment
 * before its link is generated.
 */
using System;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    public class FvdFastSpringContextualCommerceLinkGenerator : ILinkGenerator
    {
        private readonly string _country;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IEnvironmentProvider _environmentProvider;

        public FvdFastSpringContextualCommerceLinkGenerator(string country,
            IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IEnvironmentProvider environmentProvider)
        {
            _country = country;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _environmentProvider = environmentProvider;
        }

        public string GenerateLinkFor(IPaymentInfo paymentInfo)
        {
            // Built per call from the environment provider instead of being injected, so the
            // target uri follows the environment at the time of each call.
            IUriProvider uriProvider = new DirectContextualCommerceUriProvider(_environmentProvider);

            var product = paymentInfo.Offer.Product;
            var paymentPriceInUsd = paymentInfo.Offer.TotalPrice;
            var productId = GetProductId(product);
            // No discount for any product: the full total price is charged.
            var discountPaymentAmount = 0m;
            var payment = new DirectContextualCommercePayment(_webPaymentAnalyticsSender, paymentPriceInUsd, uriProvider, productId, _country, discountPaymentAmount);
            payment.SetPaymentSessionGuid(paymentInfo.PaymentSessionId);
            return payment.GenerateLink();
        }

        private static string GetProductId(Products product)
        {
            switch (product)
            {
                // These three activation-and-upgrade products share one store id, so they link to
                // the same product.
                case Products.FvdPremiumPackActivationAndUpgrade:
                case Products.FvdPackMonthlyActivationAndUpgrade:
                case Products.FvdPremiumPackSaleActivationAndUpgrade:
                    return "premiumpacksale";
                case Products.FvdPremiumPackUnlimited:
                    return "dravotovideodownloaderpremiumpackunlimited";
                case Products.FvdPremiumPackYearly:
                     return "dravotovideodownloaderpremiumpack1year";
                // Converter products and converter-bundled downloader packs also map here, so
                // offers from both lines can use this generator.
                case Products.FvcPremiumPackUnlimited:
                    return "premiumconversionunlimited";
                case Products.FvcPremiumPackYearly:
                    return "premiumconversion1year";
                case Products.FvcFvdPremiumPackUnlimited:
                    return "fvdpremiumpackunlimited";
                case Products.FvcFvdPremiumPackYearly:
                    return "fvdpremiumpack1year";
                case Products.FvcFvdPremiumPack:
                    return "fvdpremiumpack";
                case Products.FvdPremiumPackTrial:
                    return "dravotovideodownloaderremovebranding1month";
                case Products.FvdPremiumPackMonthly:
                    return "dravotovideodownloaderpremiumpack1month";
                case Products.FvdPremiumPackSubscriptionShortPeriod:
                    return "fvd-premium-pack-subscription-1-month";
                case Products.FvdPremiumPackSubscriptionLongPeriod:
                    return "fvd-premium-pack-subscription-6-months";
                // Unknown throws InvalidOperationException, and any product missing from this
                // switch throws ArgumentOutOfRangeException, so a new product needs its own case
                // here.
                case Products.Unknown:
                    throw new InvalidOperationException("Unknown product");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
