/*
 * Reports the gift experiment under a fixed name and uses the variant enum member's own name as
 * the case, so renaming an enum member changes the reported case string.
 */
using Common.Experiments.Tools;
using Toggling.Experiments;

namespace VideoConverter.Monetization.Analytics
{
    class GiftExperimentInfo : ExperimentInfo
    {
        private readonly GiftExperimentVariants _variant;
        private readonly bool _giftWasObtained;

        public GiftExperimentInfo(GiftExperimentVariants variant, bool giftWasObtained)
        {
            _variant = variant;
            _giftWasObtained = giftWasObtained;
        }

        protected override string ExperimentName => "A/B_Test_Gift";

        protected override string ExperimentCase => _variant.ToString();
    }
}
