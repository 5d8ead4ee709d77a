/*
 * Enumerates the payment methods, also used as a field of the analytics payload.
 */
namespace Monetization.Model
{
    public enum PaymentMethods
    {
        Card,
        Paypal,
        Amazon,
        Wire,
        Sofort,
        GiroPay,
        Alipay,
        iDEAL
    }
}
