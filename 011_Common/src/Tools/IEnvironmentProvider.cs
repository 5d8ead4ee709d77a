namespace Common.Tools
{
    public interface IEnvironmentProvider
    {
        /// <summary>
        /// Reports which environment is in use.
        /// </summary>
        ApplicationEnvironment GetEnvironment();
    }
}
