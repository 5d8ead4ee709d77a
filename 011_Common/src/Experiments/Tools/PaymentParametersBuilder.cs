using System.Collections.Generic;

namespace Common.Experiments.Tools
{
    /// <summary>
    /// Keeps the extra payment parameters and the experiments the user takes part in; callers get
    /// copies.
    /// </summary>
    public class PaymentParametersBuilder : IExtendablePaymentParametersBuilder
    {
        private readonly Dictionary<string, string> _additionalParameters = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _experiments = new Dictionary<string, string>();

        public void SetAdditionalParameter(string name, string value)
        {
            _additionalParameters[name] = value;
        }

        public void RemoveAdditionalParameter(string name)
        {
            _additionalParameters.Remove(name);
        }

        public void CleanAdditionalParameters()
        {
            _additionalParameters.Clear();
        }

        public void AppendExperimentInfo(ExperimentInfo experimentInfo)
        {
            _experiments[experimentInfo.Name] = experimentInfo.Case;
        }

        public IDictionary<string, string> GetAdditionalParameters()
        {
            return new Dictionary<string, string>(_additionalParameters);
        }

        public IDictionary<string, string> GetExperimentsParameters()
        {
            return new Dictionary<string, string>(_experiments);
        }
    }
}
