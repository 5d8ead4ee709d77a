/*
 * Supplies the shopping-cart title and description for the download insurance add-on, reading each
 * from the Monetization resources on every property access.
 */
namespace Monetization.Services.TextProviders.AdditionalItems
{
    public class DownloadInsuranceServiceTextProvider : IAdditionalItemTextProvider
    {
        public string Title { get { return Resources.Monetization.DownloadInsuranceServiceStripeShoppingCartTitle; } }

        public string Description { get { return Resources.Monetization.DownloadInsuranceServiceStripeShoppingCartDescription; } }
    }
}
