using Toggling.Experiments;

namespace ConverterCommon.Tools.Experiment.CustomWatermark
{
    public class CustomWatermarkExperiment : VersionExperiment<CustomWatermarkVariants>
    {
        public CustomWatermarkExperiment(ExperimentVariants<CustomWatermarkVariants> variants, ICroupier<CustomWatermarkVariants> croupier,
                                         IVariantStorage storage, VariantConverter<CustomWatermarkVariants> converter)
            : base("customWatermark", "1", variants, croupier, storage, converter)
        {
        }
    }
}
