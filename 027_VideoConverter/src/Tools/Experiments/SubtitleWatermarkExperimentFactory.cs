/*
 * Creates the subtitle-watermark experiment from a weighted croupier, a registry-backed variant
 * store and a variant converter. The croupier's weights are chosen on each GetExperiment call from
 * NotOrganicConfigToggle, so the toggle's state at that moment decides the variant pool.
 */
using System.Collections.Generic;
using Toggling;
using Toggling.Experiments;
using Application=System.Windows.Application;
using Common.Experiments.Tools;
using ConverterCommon.Tools.Experiment.SubtitleWatermark;
using Common.Tools;

namespace VideoConverter.Tools.Experiments
{
    public class SubtitleWatermarkExperimentFactory : IExperimentFactory<SubtitleWatermarkVariants>
    {
        private readonly IRegedit _regedit;

        public SubtitleWatermarkExperimentFactory(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public IExperiment<SubtitleWatermarkVariants> GetExperiment()
        {
            var croupier = CreateCroupier();

            var experiment = new SubtitleWatermarkExperiment(new ExperimentVariants<SubtitleWatermarkVariants>(), croupier,
                                                             new RegistryBasedVariantStorage(_regedit),
                                                             new VariantConverter<SubtitleWatermarkVariants>());

            return experiment;
        }

        private EngagedCroupier<SubtitleWatermarkVariants> CreateCroupier()
        {
            // With the toggle on, BlinkCenterThree is the only entry, weighted 100. Otherwise
            // BlinkCenterThree gets weight 0 and CenterThree gets 100.
            if (Configuration.IsEnabled<NotOrganicConfigToggle>()) 
                return new EngagedCroupier<SubtitleWatermarkVariants>(new Dictionary<SubtitleWatermarkVariants, int>() { { SubtitleWatermarkVariants.BlinkCenterThree, 100 } }, new OrdinaryRandom());

            return new EngagedCroupier<SubtitleWatermarkVariants>(new Dictionary<SubtitleWatermarkVariants, int>() { { SubtitleWatermarkVariants.BlinkCenterThree, 0 }, { SubtitleWatermarkVariants.CenterThree, 100} }, new OrdinaryRandom());
        }
    }
}
