/*
 * Enumerates the two styles for presenting pack features.
 */
namespace Monetization.Model
{
    public enum PackFeaturesStyle
    {
        Default,
        MegaPack,
    }
}
