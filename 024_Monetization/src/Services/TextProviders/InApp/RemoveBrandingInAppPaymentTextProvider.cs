/*
 * Supplies a fixed in-app payment title taken from a resource string.
 */
namespace Monetization.Services.TextProviders.InApp
{
    public class RemoveBrandingInAppPaymentTextProvider : IInAppPaymentTextProvider
    {
        public string Title => Resources.Monetization.FVCInstallDravotoVideoConverterRemoveBrandingPack;
    }
}
