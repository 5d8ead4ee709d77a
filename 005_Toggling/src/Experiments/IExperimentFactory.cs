namespace Toggling.Experiments
{
    public interface IExperimentFactory<out T>
    {
        IExperiment<T> GetExperiment();
    }
}
