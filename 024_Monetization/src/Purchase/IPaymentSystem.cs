/*
 * Starts payment for the given info; PayPalSystem does it by opening a generated link.
 */
namespace Monetization.Purchase
{
    public interface IPaymentSystem
    {
        void Pay(IPaymentInfo paymentInfo);
    }
}
