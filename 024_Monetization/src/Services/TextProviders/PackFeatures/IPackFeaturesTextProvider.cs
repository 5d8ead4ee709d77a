/*
 * Exposes a title for extra features together with the list of pack features.
 */
using System.Collections.Generic;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public interface IPackFeaturesTextProvider
    {
        string ExtraFeaturesTitle { get; }
        List<PackFeature> PackFeatures { get; }
    }
}
