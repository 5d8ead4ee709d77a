/*
 * Supplies the shopping-cart title and description for the technical support add-on, read from the
 * Monetization resources on every access.
 */
namespace Monetization.Services.TextProviders.AdditionalItems
{
    public class TechnicalSupportTextProvider : IAdditionalItemTextProvider
    {
        public string Title { get { return Resources.Monetization.TechnicalSupportStripeShoppingCartTitle; } }

        public string Description { get { return Resources.Monetization.TechnicalSupportStripeShoppingCartDescription; } }
    }
}
