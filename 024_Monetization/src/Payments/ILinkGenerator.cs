namespace Monetization.Payments
{
    /// <summary>
    /// Maps one payment to the URL opened in the browser.
    /// </summary>
    public interface ILinkGenerator
    {
        string GenerateLinkFor(IPaymentInfo paymentInfo);
    }
}
