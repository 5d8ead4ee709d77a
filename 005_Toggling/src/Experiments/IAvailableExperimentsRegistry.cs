namespace Toggling.Experiments
{
    /// <summary>
    /// Handed to the settings view models; they call no member of it.
    /// </summary>
    public interface IAvailableExperimentsRegistry
    {
    }
}
