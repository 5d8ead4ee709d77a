/*
 * Shared base for checkout texts. The three popup texts are read from resources each time an
 * instance is built, and subclasses supply the title, description and footer.
 */
using Monetization.Resources;

namespace Monetization.Services.TextProviders.Checkout
{
    public abstract class CheckoutTextProviderBase : ICheckoutTextProvider
    {
        public string ErrorPopupText { get; } = Resources.Monetization.StripeCheckoutFailMessageBox;
        public string SuccessPopupText { get; } = Resources.Monetization.StripeCheckoutSuccessMessageBox;
        public string LoadingPopupText { get; } = Resources.Monetization.StripeCheckoutLoadingMessageBox;
        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract string CheckoutFooter { get; }
    }
}
