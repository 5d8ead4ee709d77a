namespace Toggling.Experiments
{
    public interface IExperiment<out T>
    {
        T Variant { get; }
    }
}
