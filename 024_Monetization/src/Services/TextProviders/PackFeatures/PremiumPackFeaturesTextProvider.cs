/*
 * Builds a fixed short extra-features title and a four-entry feature list from premium pack
 * resources. It has no conditions or dependencies, so every instance holds the same content.
 */
using System.Collections.Generic;
using Monetization.Resources;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public class PremiumPackFeaturesTextProvider : IPackFeaturesTextProvider
    {
        public PremiumPackFeaturesTextProvider()
        {
            ExtraFeaturesTitle = Resources.Monetization.FVDPremiumPackSuperFeaturesTitleShort;
            // The list order is Feature1, Feature3, Feature2, Feature4, with the first two
            // highlighted, so the entries are not in numeric order.
            PackFeatures = new List<PackFeature>
            {
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVDPremiumPackFeature1,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVDPremiumPackFeature3,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVDPremiumPackFeature2
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVDPremiumPackFeature4
                },
            };
        }

        public string ExtraFeaturesTitle { get; }

        public List<PackFeature> PackFeatures { get; }
    }
}
