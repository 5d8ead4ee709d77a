/*
 * Turns a custom-watermark experiment variant into the experiment name and case strings that the
 * ExperimentInfo base reports for analytics. The variant is fixed at construction, and the case
 * property reads it on each access.
 */
using Common.Experiments.Tools;
using ConverterCommon.Tools.Experiment.CustomWatermark;

namespace VideoConverter.Monetization.Analytics
{
    public class CustomWatermarkExperimentInfo : ExperimentInfo
    {
        private readonly CustomWatermarkVariants _variant;

        public CustomWatermarkExperimentInfo(CustomWatermarkVariants variant)
        {
            _variant = variant;
        }

        protected override string ExperimentName => "A/B_Test_Custom_Watermark";

        protected override string ExperimentCase
        {
            get
            {
                // Only the two known variants map to a case string. Any other enum value gives an
                // empty case, while the experiment name stays the same.
                switch (_variant)
                {
                    case CustomWatermarkVariants.WithCustomWatermark:
                        return "7_With_Custom_Watermark";
                    case CustomWatermarkVariants.WithoutCustomWatermark:
                        return "7_Without_Custom_Watermark";
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
