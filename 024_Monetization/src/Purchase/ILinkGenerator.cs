/*
 * Turns payment info into the URL that a payment system opens.
 */
namespace Monetization.Purchase
{
    public interface ILinkGenerator
    {
        string GenerateLinkFor(IPaymentInfo paymentInfo);
    }
}
