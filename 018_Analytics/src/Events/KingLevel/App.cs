namespace Analytics.Events.KingLevel
{
    /// <summary>
    /// The application an exit offer is shown in.
    /// </summary>
    public enum App
    {
        Fac,
        Fvd
    }
}
