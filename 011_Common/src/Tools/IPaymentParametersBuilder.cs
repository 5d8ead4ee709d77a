using System.Collections.Generic;

namespace Common.Tools
{
    /// <summary>
    /// Extra parameters that payment links and offers carry to the payment site.
    /// </summary>
    public interface IPaymentParametersBuilder
    {
        void SetAdditionalParameter(string name, string value);

        void RemoveAdditionalParameter(string name);

        void CleanAdditionalParameters();

        IDictionary<string, string> GetAdditionalParameters();

        IDictionary<string, string> GetExperimentsParameters();
    }
}
