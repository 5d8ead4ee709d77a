using System.Collections.Generic;

namespace Toggling.Experiments
{
    /// <summary>
    /// One experiment as the remote source describes it: its variants' weights, or a variant forced on everyone.
    /// </summary>
    public interface IExperimentDistributionData<out T>
    {
        string Name { get; }

        string ForcedVariantName { get; }

        IEnumerable<T> VariantModels { get; }
    }
}
