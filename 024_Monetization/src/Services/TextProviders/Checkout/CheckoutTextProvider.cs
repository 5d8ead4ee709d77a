/*
 * Holds shared checkout text providers, each created once when the static class is first used, and
 * the provider that lists every feature. MonthSubscription, Lifetime and Business are three
 * separate AllFeaturesCheckoutTextProvider instances that produce identical text. Each instance
 * reads the Foundling build toggle once, in its constructor, so its description stays fixed for
 * that instance's lifetime.
 */
using System.Text;
using System.Collections.Generic;
using Monetization.Resources;
using Toggling;
using Monetization.Payments;

namespace Monetization.Services.TextProviders.Checkout
{
    public static class CheckoutTextProvider
    {
        public static ICheckoutTextProvider OneWeekTrial { get; } = new OneWeekTrialTextProvider();
        public static ICheckoutTextProvider MonthSubscription { get; } = new AllFeaturesCheckoutTextProvider();
        public static ICheckoutTextProvider Lifetime { get; } = new AllFeaturesCheckoutTextProvider();
        public static ICheckoutTextProvider Business { get; } = new AllFeaturesCheckoutTextProvider();
    }
    
    public class AllFeaturesCheckoutTextProvider : CheckoutTextProviderBase
    {
        /// <summary>
        /// The resource numbers are not in numeric order; the list order is the order the lines
        /// appear in the description.
        /// </summary>
        private static readonly List<string> AllFeatureList = new List<string>
        {
            Resources.Monetization.FVCMegaPackFeatureNewDesign1,
            Resources.Monetization.FVCMegaPackFeatureNewDesign2,
            Resources.Monetization.FVCMegaPackFeatureNewDesign9,
            Resources.Monetization.FVCMegaPackFeatureNewDesign10,
            Resources.Monetization.FVCMegaPackFeatureNewDesign6,
            Resources.Monetization.FVCMegaPackFeatureNewDesign7,
            Resources.Monetization.FVCMegaPackFeatureNewDesign8,
            Resources.Monetization.FVCMegaPackFeatureNewDesign4
        };
        
        private static readonly List<string> AllFoundlingFeatureList = new List<string>
        {
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign7,
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign1,
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign2,
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign3,
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign4,
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign5,
            Resources.Monetization.FoundlingMegaPackFeatureNewDesign6
        };
        
        /// <summary>
        /// Builds the description once: the title, a dash list of the features for the current
        /// build, one blank line, then the special offer text.
        /// </summary>
        public AllFeaturesCheckoutTextProvider()
        {
            string inappAllFeaturesList;
            if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
            {
                // Join puts "\n- " only between items, and the "- " added below marks the first
                // one. For items A and B this gives "- A\n- B".
                inappAllFeaturesList = string.Join("\n- ", AllFoundlingFeatureList);
            }
            else
            {
                inappAllFeaturesList = string.Join("\n- ", AllFeatureList);
            }
            
            var builder =
                new StringBuilder(Resources.Monetization.InappCheckoutAllProductFeaturesTitle);
            builder
                .Append('\n')
                .Append("- " + inappAllFeaturesList)
                .Append("\n\n")
                .Append(Resources.Monetization.InappCheckoutSpecialOffer);
            
            Description = builder.ToString();
        }
        

        /// <summary>
        /// Title and CheckoutFooter are always empty for this provider; only Description has
        /// content.
        /// </summary>
        public override string Title => string.Empty;

        public override string Description { get; }

        public override string CheckoutFooter => string.Empty;
    }
}
