using System;

namespace Common.Tools
{
    /// <summary>
    /// A web payment whose link carries a key that joins the checkout with the program's
    /// analytics.
    /// </summary>
    public abstract class WebPaymentWithAnalytics : IWebPayment
    {
        protected WebPaymentWithAnalytics(IWebPaymentAnalyticsSender webPaymentAnalyticsSender)
        {
            WebPaymentAnalyticsSender = webPaymentAnalyticsSender;
        }

        public IWebPaymentAnalyticsSender WebPaymentAnalyticsSender { get; }

        public Guid AnalyticSessionGuid { get; private set; } = Guid.NewGuid();

        public void SetPaymentSessionGuid(Guid paymentSessionGuid)
        {
            AnalyticSessionGuid = paymentSessionGuid;
        }

        public abstract string GenerateLink();
    }
}
