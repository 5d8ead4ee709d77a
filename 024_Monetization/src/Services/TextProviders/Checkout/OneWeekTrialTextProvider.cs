/*
 * Builds the one-week trial checkout texts once, in the constructor. The description is a short
 * feature list chosen by the Foundling build toggle, followed by the special offer text. The
 * footer is three resource lines. Title is always empty.
 */
using System.Text;
using Monetization.Resources;
using Toggling;

namespace Monetization.Services.TextProviders.Checkout
{
    public class OneWeekTrialTextProvider : CheckoutTextProviderBase
    {
        public OneWeekTrialTextProvider()
        {
            string inappCheckoutFirstFeatures;
            // In Foundling builds the list has three items (7, 1, 2); otherwise it has two (FVC 1,
            // 2). Each item after the first starts on a new line.
            if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
            {
                inappCheckoutFirstFeatures = new StringBuilder()
                    .Append($"- {Resources.Monetization.FoundlingMegaPackFeatureNewDesign7}")
                    .Append($"\n- {Resources.Monetization.FoundlingMegaPackFeatureNewDesign1}")
                    .Append($"\n- {Resources.Monetization.FoundlingMegaPackFeatureNewDesign2}")
                    .ToString();
            }
            else
            {
                inappCheckoutFirstFeatures = new StringBuilder()
                    .Append($"- {Resources.Monetization.FVCMegaPackFeatureNewDesign1}")
                    .Append($"\n- {Resources.Monetization.FVCMegaPackFeatureNewDesign2}")
                    .ToString();
            }

            var descriptionBuilder = new StringBuilder(Resources.Monetization.InappCheckoutTwoProductFeaturesTitle);
            descriptionBuilder
                .Append('\n')
                .Append(inappCheckoutFirstFeatures)
                .Append("\n\n\n\n")
                .Append(Resources.Monetization.InappCheckoutSpecialOffer);
            Description = descriptionBuilder.ToString();

            var checkoutFooterBuilder =
                new StringBuilder(Resources.Monetization.InappCheckoutPromoDescription);
            // The three footer lines are joined by single newlines, with no newline at the end.
            checkoutFooterBuilder.Append('\n')
                .Append(Resources.Monetization.InappCheckoutFinishChargeDescription)
                .Append('\n')
                .Append(Resources.Monetization.InappCheckoutCancelTrialDescription);

            CheckoutFooter = checkoutFooterBuilder.ToString();
        }

        public override string Title => string.Empty;

        public override string Description { get; }

        public override string CheckoutFooter { get; }
    }
}
