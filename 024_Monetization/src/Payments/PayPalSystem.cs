using System;
using Common.Tools;
using Common.Tools.Web;
using Monetization.Packs;

namespace Monetization.Payments
{
    /// <summary>
    /// Opens the link of the injected generator in the browser; the executor decides when.
    /// </summary>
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
            string paymentLink = _linkGenerator.GenerateLinkFor(paymentInfo);
            _paymentAnalyticsSender?.Send(paymentInfo.PaymentSessionId);
            _asyncExecutor.Execute(() => _urlOpener.OpenUrl(new Uri(paymentLink)));
        }
    }
}
