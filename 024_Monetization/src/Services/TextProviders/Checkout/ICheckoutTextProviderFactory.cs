/*
 * Returns the checkout text provider that fits a given IOffer.
 */
using Monetization.Payments;

namespace Monetization.Services.TextProviders.Checkout
{
    public interface ICheckoutTextProviderFactory
    {
        ICheckoutTextProvider GetTextProvider(IOffer offer);
    }
}
