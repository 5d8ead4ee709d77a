using Toggling.Experiments;

namespace VideoConverter
{
    public class GiftExperiment : VersionExperiment<GiftExperimentVariants>
    {
        public GiftExperiment(ExperimentVariants<GiftExperimentVariants> variants, ICroupier<GiftExperimentVariants> croupier,
                              IVariantStorage storage, VariantConverter<GiftExperimentVariants> converter)
            : base("gift", "1", variants, croupier, storage, converter)
        {
        }
    }
}
