using System.Collections.Generic;

namespace Common.Experiments.Tools
{
    public interface IExperimentsFactory<out T>
    {
        IEnumerable<T> GetExperiments();
    }
}
