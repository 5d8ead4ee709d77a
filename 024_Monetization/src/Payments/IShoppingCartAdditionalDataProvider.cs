/*
 * Turns payment info into an extra data object for a shopping cart.
 */
namespace Monetization.Payments
{
    public interface IShoppingCartAdditionalDataProvider
    {
        object Provide(IPaymentInfo paymentInfo);
    }
}
