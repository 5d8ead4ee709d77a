/*
 * Passes an experiment name and case chosen by the caller, such as a product name and a
 * payment-link variant, to the ExperimentInfo base unchanged.
 */
using Common.Experiments.Tools;

namespace VideoConverter.Monetization.Analytics
{
    public class PaymentExperimentInfo : ExperimentInfo
    {
        public PaymentExperimentInfo(string experimentName, string experimentCase)
        {
            ExperimentName = experimentName;
            ExperimentCase = experimentCase;
        }

        protected override string ExperimentName { get; }
        protected override string ExperimentCase { get; }
    }
}
