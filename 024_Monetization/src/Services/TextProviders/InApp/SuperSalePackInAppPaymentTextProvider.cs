/*
 * Supplies the super sale pack's fixed in-app payment title from resources.
 */
namespace Monetization.Services.TextProviders.InApp
{
    public class SuperSalePackInAppPaymentTextProvider : IInAppPaymentTextProvider
    {
        public string Title => Resources.Monetization.FVCInstallDravotoVideoConverterSuperSalePack;
    }
}
