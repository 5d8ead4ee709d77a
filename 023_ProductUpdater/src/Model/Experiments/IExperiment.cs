/*
 * Contract for a named experiment whose selected variant is a value type.
 */
namespace ProductUpdater.Model.Experiments
{
    public interface IExperiment<T> where T : struct
    {
        string Name { get; }
        
        T Variant { get; set; }
    }

}
