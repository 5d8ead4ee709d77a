/*
 * Builds a fixed extra-features title and a seven-entry feature list from the Foundling-prefixed
 * resources, the first three highlighted. Unlike the other mega pack feature providers, it takes
 * no detector and applies no toggle or split test. Every instance therefore holds the same
 * content.
 */
using System.Collections.Generic;
using Common.Services;
using Monetization.Resources;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public class MegaPackEverywhereFoundlingFeaturesTextProvider : IPackFeaturesTextProvider
    {
        public MegaPackEverywhereFoundlingFeaturesTextProvider()
        {
            ExtraFeaturesTitle = Resources.Monetization.FVCMegaPackNewDesignExtraFeaturesTitle;
            // The entries run NewDesign7, 1 and 2, all highlighted, then 3 through 6 in order.
            PackFeatures = new List<PackFeature>
            {
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3,
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6
                },
            };
        }

        /// <summary>
        /// The title uses the same resource as the other mega pack feature providers.
        /// </summary>
        public string ExtraFeaturesTitle { get; }

        /// <summary>
        /// The list is created once and returned as the same mutable instance on every read.
        /// </summary>
        public List<PackFeature> PackFeatures { get; }
    }
}
