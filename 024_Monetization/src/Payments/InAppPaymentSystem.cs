using Monetization.Services;

namespace Monetization.Payments
{
    /// <summary>
    /// Opens the checkout inside the program; the stand-by link is opened in the browser when it can't load.
    /// </summary>
    public class InAppPaymentSystem : IPaymentSystem
    {
        private readonly IInAppOpener _inAppOpener;
        private readonly ILinkGenerator _primaryLinkGenerator;
        private readonly ILinkGenerator _standByLinkGenerator;

        public InAppPaymentSystem(IInAppOpener inAppOpener, ILinkGenerator primaryLinkGenerator, ILinkGenerator standByLinkGenerator)
        {
            _inAppOpener = inAppOpener;
            _primaryLinkGenerator = primaryLinkGenerator;
            _standByLinkGenerator = standByLinkGenerator;
        }

        public void Pay(IPaymentInfo paymentInfo)
        {
            _inAppOpener.OpenInApp(_primaryLinkGenerator.GenerateLinkFor(paymentInfo), _standByLinkGenerator.GenerateLinkFor(paymentInfo),
                paymentInfo, out _);
        }
    }
}
