/*
 * Supplies the web pack's fixed in-app payment title from resources.
 */
namespace Monetization.Services.TextProviders.InApp
{
    public class WebPackInAppPaymentTextProvider : IInAppPaymentTextProvider
    {
        public string Title => Resources.Monetization.FVCInstallDravotoVideoConverterWebPack;
    }
}
