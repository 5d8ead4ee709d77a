using Toggling.Experiments;

namespace ConverterCommon.Tools.Experiment.SubtitleWatermark
{
    public class SubtitleWatermarkExperiment : VersionExperiment<SubtitleWatermarkVariants>
    {
        public SubtitleWatermarkExperiment(ExperimentVariants<SubtitleWatermarkVariants> variants, ICroupier<SubtitleWatermarkVariants> croupier,
                                           IVariantStorage storage, VariantConverter<SubtitleWatermarkVariants> converter)
            : base("watermark", "3", variants, croupier, storage, converter)
        {
        }
    }
}
