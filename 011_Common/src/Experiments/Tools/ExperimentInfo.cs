namespace Common.Experiments.Tools
{
    /// <summary>
    /// An experiment and the case the user is in, as the payment site is told them.
    /// </summary>
    public abstract class ExperimentInfo : IExperimentInfo
    {
        protected abstract string ExperimentName { get; }

        protected abstract string ExperimentCase { get; }

        internal string Name => ExperimentName;

        internal string Case => ExperimentCase;
    }
}
