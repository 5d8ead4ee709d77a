/*
 * Pairs an offer with the detector that recognises a successful in-app payment, as two settable
 * properties.
 */
using Monetization.Payments;
using Monetization.Services.InApp;

namespace Monetization.Services
{
    public class CheckoutStuff
    {
        public IOffer Offer { get; set; }

        public IInAppSuccessfulPaymentDetector InAppSuccessfulPaymentDetector { get; set; }
    }
}
