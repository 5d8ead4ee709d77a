/*
 * Returns an in-app payment text provider, chosen either by pack type or by offer.
 */
using Monetization.Payments;

namespace Monetization.Services.TextProviders.InApp
{
    public interface IInAppPaymentTextProviderFactory
    {
        IInAppPaymentTextProvider GetTextProvider(PackType packType);
        IInAppPaymentTextProvider GetTextProvider(IOffer offer);
    }
}
