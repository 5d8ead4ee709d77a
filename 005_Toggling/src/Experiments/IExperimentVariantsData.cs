namespace Toggling.Experiments
{
    public interface IExperimentVariantsData
    {
        string Name { get; }

        int Weight { get; }
    }
}
