/*
 * Builds the extra-features title and feature list for a pack screen, choosing between two fixed
 * lists at construction. The default list has seven resource texts, the first four highlighted.
 * One build and split-test condition swaps the first entry for an audio feature. A second
 * condition, which also consults the injected detector, replaces the whole list with nine entries.
 * Nothing changes once the constructor returns.
 */
using System.Collections.Generic;
using Common.Services;
using Monetization.Resources;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public class MegaPackEverywhereDvdOfferFeaturesTextProvider : IPackFeaturesTextProvider
    {
        /// <summary>
        /// The detector is called only when the build toggle and split test before it both pass,
        /// because &amp;&amp; stops at the first false; it may never be invoked.
        /// </summary>
        public MegaPackEverywhereDvdOfferFeaturesTextProvider(IDetector multipleFilesSurveyResultDetector)
        {
            ExtraFeaturesTitle = Resources.Monetization.FVCMegaPackNewDesignExtraFeaturesTitle;
            // The default order is NewDesign2, 15, 4 and 1, all highlighted, followed by 9, 10 and
            // 8.
            PackFeatures = new List<PackFeature>
            {
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign15,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1,
                    IsHighlighted = true
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10
                },
                new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8
                },
            };

            // All three checks must pass in turn: the incomplete-feature flag, the GTR build
            // toggle and the split test, which is read only after both toggles pass.
            if (Toggling.IncompleteFeatures.IsEnabled<Toggling.GtrNoAudioIncompleteFeature>()
                && Toggling.Configuration.IsEnabled<Toggling.GTR_BuildConfigToggle>()
                && (bool) SplitTesting.SplitTestExtensions.AddedAndRolledWith(
                    SplitTesting.SplitTests.Get<SplitTesting.Tests.GtrNoAudioSplitTest>(),
                    SplitTesting.Tests.GtrNoAudioSplitTest.Groups.Enabled))
            {
                // Only the first entry is replaced, so the count stays at seven and that entry
                // stays highlighted.
                PackFeatures[0] = new PackFeature
                {
                    FeatureText = Resources.Monetization.FVCMegaPackConvertWithAudioFeature,
                    IsHighlighted = true
                };
            }

            // This check runs after the audio replacement, so when both conditions hold, the new
            // list below wins and the audio entry is not kept.
            if (Toggling.Configuration.IsEnabled<Toggling.FoundlingBuildConfigToggle>()
                && (bool) SplitTesting.SplitTestExtensions.AddedAndRolledWith(
                    SplitTesting.SplitTests.Get<SplitTesting.Tests.FileCountSurveySplitTest>(),
                    SplitTesting.Tests.FileCountSurveySplitTest.Groups.Enabled)
                && multipleFilesSurveyResultDetector.Detect())
            {
                // The replacement starts with NewDesign0, adds NewDesign6 and 7 and drops
                // NewDesign15. Only its first three entries are highlighted, and NewDesign4 moves
                // to the end without highlighting.
                PackFeatures = new List<PackFeature>
                {
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign0,
                        IsHighlighted = true
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2,
                        IsHighlighted = true
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1,
                        IsHighlighted = true
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign6
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8
                    },
                    new PackFeature
                    {
                        FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4
                    },
                };
            }
        }

        public string ExtraFeaturesTitle { get; }

        /// <summary>
        /// The property is get-only, but the constructor may assign it twice, and callers receive
        /// the same mutable list instance.
        /// </summary>
        public List<PackFeature> PackFeatures { get; }
    }
}
