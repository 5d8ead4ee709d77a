/*
 * Receives the user's offer choice: a key already owned, a payment method with its IOffer, or
 * close.
 */
using Monetization.Payments;

namespace Monetization.ResultHandlers
{
    public interface IOfferResultHandler : ICloseHandler
    {
        void HandleAlreadyHaveKey();

        void HandlePayWithPayPal(IOffer offer);

        void HandlePayWithCard(IOffer offer);
    }
}
