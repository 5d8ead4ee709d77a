namespace Analytics
{
    /// <summary>
    /// Marker for everything that can be handed to IAnalytics.HandleEvent.
    /// </summary>
    public interface IEvent
    {
    }
}
