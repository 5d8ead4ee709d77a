// Stands in for the vendor's experiments server (no address or protocol in the tree): it gives no distributions, so every split test is rolled locally.
using System.Collections.Generic;
using System.Linq;
using Toggling.Experiments;

namespace ExperimentsServer
{
    public class RemoteExperimentsProvider : IRemoteExperimentsProvider<IExperimentVariantsData>
    {
        public IEnumerable<IExperimentDistributionData<IExperimentVariantsData>> GetDistributions(string[] experimentNames)
        {
            return Enumerable.Empty<IExperimentDistributionData<IExperimentVariantsData>>();
        }
    }
}
