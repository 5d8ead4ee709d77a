/*
 * Builds the gift experiment on request. Each GetExperiment call wires new variants, a variant
 * converter and registry-backed storage over the injected regedit, plus a croupier from
 * CreateCroupier, into a new GiftExperiment. The weight table lives in CreateCroupier.
 */
using System.Collections.Generic;
using Common.Experiments.Tools;
using Common.Tools;
using Toggling.Experiments;

namespace VideoConverter.Tools.Experiments
{
	public class GiftExperimentFactory : IExperimentFactory<GiftExperimentVariants>
	{
		readonly IRegedit _regedit;

		public GiftExperimentFactory(IRegedit regedit)
		{
			_regedit = regedit;
		}

		public IExperiment<GiftExperimentVariants> GetExperiment()
		{
			var variants = new ExperimentVariants<GiftExperimentVariants>();
			var variantConverter = new VariantConverter<GiftExperimentVariants>();
			var variantStorage = new RegistryBasedVariantStorage(_regedit);
			// Each call makes a new croupier with its own OrdinaryRandom, so experiments from this
			// factory share no random instance.
			var croupier = CreateCroupier();
			return new GiftExperiment(variants, croupier, variantStorage, variantConverter);
		}

		private EngagedCroupier<GiftExperimentVariants> CreateCroupier()
		{
			// Equal weights of 50 give With_Gift and Without_Gift the same chance.
			var croupier = new EngagedCroupier<GiftExperimentVariants>(
				new Dictionary<GiftExperimentVariants, int>
				{
					{ GiftExperimentVariants.With_Gift, 50 },
					{ GiftExperimentVariants.Without_Gift, 50 }
				},
				new OrdinaryRandom());

			return croupier;
		}
	}
}
