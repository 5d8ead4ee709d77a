using System.Collections.Generic;

namespace Toggling.Experiments
{
    public interface IRemoteExperimentsProvider<out T>
    {
        IEnumerable<IExperimentDistributionData<T>> GetDistributions(string[] experimentNames);
    }
}
