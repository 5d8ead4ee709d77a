using Common.Tools;

namespace Common.Experiments.Tools
{
    public interface IExtendablePaymentParametersBuilder : IPaymentParametersBuilder
    {
        void AppendExperimentInfo(ExperimentInfo experimentInfo);
    }
}
