/*
 * Produces an untyped result object from a payment's IPaymentInfo.
 */
namespace Monetization.Payments
{
public interface IShoppingCartFinalStateDataProvider
{
    object Provide(IPaymentInfo paymentInfo);
}
}
