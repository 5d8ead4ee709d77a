/*
 * Starts a payment in three steps: it generates the link, reports the payment session id to
 * analytics when a sender is present, then opens the link through the executor.
 */
using System;

using Monetization.Packs;
using Common.Tools;
using Common.Tools.Web;

namespace Monetization.Purchase
{
    public class PayPalSystem : IPaymentSystem
    {
        private readonly IExecutor _asyncExecutor;
        private readonly IUrlOpener _urlOpener;
        private readonly ILinkGenerator _linkGenerator;
        private readonly IWebPaymentAnalyticsSender _paymentAnalyticsSender;

        public PayPalSystem(IExecutor asyncExecutor, IUrlOpener urlOpener, ILinkGenerator linkGenerator, IWebPaymentAnalyticsSender paymentAnalyticsSender)
        {
            _asyncExecutor = asyncExecutor;
            _urlOpener = urlOpener;
            _linkGenerator = linkGenerator;
            _paymentAnalyticsSender = paymentAnalyticsSender;
        }

        public void Pay(IPaymentInfo paymentInfo)
        {
            // Link generation runs first and synchronously, so a product it cannot map throws
            // before any analytics are sent.
            string paymentLink = _linkGenerator.GenerateLinkFor(paymentInfo);
            // A null sender is allowed and is simply skipped.
            _paymentAnalyticsSender?.Send(paymentInfo.PaymentSessionId);
            _asyncExecutor.Execute(() => _urlOpener.OpenUrl(new Uri(paymentLink)));
        }
    }
}
