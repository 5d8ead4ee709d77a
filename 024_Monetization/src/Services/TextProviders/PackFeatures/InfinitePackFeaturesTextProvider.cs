/*
 * Supplies an empty extra-features title and an empty feature list, both built once in the
 * constructor, for a pack that lists no features.
 */
using System.Collections.Generic;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public class InfinitePackFeaturesTextProvider : IPackFeaturesTextProvider
    {
        public InfinitePackFeaturesTextProvider()
        {
            ExtraFeaturesTitle = string.Empty;
            PackFeatures = new List<PackFeature>();
        }

        public string ExtraFeaturesTitle { get; }

        public List<PackFeature> PackFeatures { get; }
    }
}
