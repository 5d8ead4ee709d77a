/*
 * Builds the custom watermark experiment on request. Each GetExperiment call wires new variants, a
 * variant converter, a registry-backed variant storage over the injected regedit and a weighted
 * croupier into a new CustomWatermarkExperiment. The regedit is the only state kept between calls.
 */
using System.Collections.Generic;
using Common.Experiments.Tools;
using Common.Tools;
using ConverterCommon.Tools.Experiment.CustomWatermark;
using Toggling.Experiments;

namespace VideoConverter.Tools.Experiments
{
    public class CustomWatermarkExperimentFactory : IExperimentFactory<CustomWatermarkVariants>
    {
        readonly IRegedit _regedit;

        public CustomWatermarkExperimentFactory(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public IExperiment<CustomWatermarkVariants> GetExperiment()
        {
            var variants = new ExperimentVariants<CustomWatermarkVariants>();
            var variantConverter = new VariantConverter<CustomWatermarkVariants>();
            var variantStorage = new RegistryBasedVariantStorage(_regedit);

            // WithCustomWatermark is the only entry in the weight table, so it is the one variant
            // the croupier can weight toward, and its 100 has no other weight to compare against.
            var croupier = new EngagedCroupier<CustomWatermarkVariants>(
                new Dictionary<CustomWatermarkVariants, int>
                {
                    { CustomWatermarkVariants.WithCustomWatermark, 100 }
                }, 
                new OrdinaryRandom());

            return new CustomWatermarkExperiment(variants, croupier, variantStorage, variantConverter);
        }
    }
}
