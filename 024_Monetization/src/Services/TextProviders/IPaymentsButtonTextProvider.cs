/*
 * Labels for the PayPal and card payment buttons; IPackFormsTextProvider extends this interface.
 */
namespace Monetization.Services.TextProviders
{
    public interface IPaymentsButtonTextProvider
    {
        string PayPalButtonText { get; }
        string PayWithCardButtonText { get; }
    }
}
