namespace Common.Tools
{
    /// <summary>
    /// The registry root a Regedit works under.
    /// </summary>
    public enum Hive
    {
        CurrentUser,
        LocalMachine
    }
}
