namespace Common.Tools
{
    /// <summary>
    /// The deployment targets the program distinguishes.
    /// </summary>
    public enum ApplicationEnvironment
    {
        Production,
        Staging
    }
}
