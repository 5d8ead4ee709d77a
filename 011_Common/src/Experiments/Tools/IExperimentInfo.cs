namespace Common.Experiments.Tools
{
    /// <summary>
    /// An experiment the user takes part in, as read back from where it was stored.
    /// </summary>
    public interface IExperimentInfo
    {
    }
}
