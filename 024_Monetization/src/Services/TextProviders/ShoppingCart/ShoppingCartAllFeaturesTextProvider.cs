/*
 * Exposes two checkout texts, an all-features title and a special-offer line, each read from the
 * Monetization resources when the property is accessed.
 */
namespace Monetization.Services.TextProviders.ShoppingCart
{
    public class ShoppingCartAllFeaturesTextProvider
    {
        public string InAppCheckoutAllProductFeaturesTitle
        {
            get
            {
                return Resources.Monetization.InappCheckoutAllProductFeaturesTitle;
            }
        }

        public string InAppCheckoutSpecialOffer
        {
            get
            {
                return Resources.Monetization.InappCheckoutSpecialOffer;
            }
        }
    }
}
