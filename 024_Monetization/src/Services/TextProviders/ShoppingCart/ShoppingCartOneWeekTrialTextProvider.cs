/*
 * Exposes checkout texts for the one-week-trial cart, such as feature titles, promo, charge and
 * cancellation descriptions and the week-trial offer, each read from the Monetization resources on
 * access.
 */
namespace Monetization.Services.TextProviders.ShoppingCart
{
    public class ShoppingCartOneWeekTrialTextProvider
    {
        public string InAppCheckoutTwoProductFeaturesTitle
        {
            get
            {
                return Resources.Monetization.InappCheckoutTwoProductFeaturesTitle;
            }
        }

        public string Mp3InAppCheckoutTwoProductFeaturesTitle
        {
            get
            {
                // Replace changes every '2' character in the localized title, not just the product
                // count. For example, "2 of 12 features" would become "3 of 13 features". If a
                // translation writes the number as a word, the text comes back unchanged.
                return Resources.Monetization.InappCheckoutTwoProductFeaturesTitle.Replace("2", "3");
            }
        }

        public string InAppCheckoutPartialProductFeaturesTitle
        {
            get
            {
                return Resources.Monetization.InappCheckoutPartialProductFeaturesTitle;
            }
        }

        public string InAppCheckoutSpecialOffer
        {
            get
            {
                return Resources.Monetization.InappCheckoutSpecialOffer;
            }
        }

        public string InAppCheckoutPromoDescription
        {
            get
            {
                return Resources.Monetization.InappCheckoutPromoDescription;
            }
        }

        public string InAppCheckoutFinishOneTimeChargeDescription
        {
            get
            {
                return Resources.Monetization.InappCheckoutFinishOneTimeChargeDescription;
            }
        }

        public string InAppCheckoutCancelTrialDescription
        {
            get
            {
                return Resources.Monetization.InappCheckoutCancelTrialDescription;
            }
        }

        public string InappCheckoutBuyWeekTrialSpecialOffer
        {
            get
            {
                return Resources.Monetization.InappCheckoutBuyWeekTrial;
            }
        }
    }
}
