/*
 * Supplies a pack's feature list and the extra features title.
 */
using System.Collections.Generic;

namespace Monetization.Services
{
    public interface IPackFeaturesTextProvider
    {
        List<string> PackFeatures{ get; }

        string ExtraFeaturesTitle { get; }
    }
}
