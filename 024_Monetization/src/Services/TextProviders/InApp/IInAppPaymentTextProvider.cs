/*
 * Supplies the title text for in-app payment.
 */
namespace Monetization.Services.TextProviders.InApp
{
    public interface IInAppPaymentTextProvider
    {
        string Title { get; }
    }
}
