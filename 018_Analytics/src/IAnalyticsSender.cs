namespace Analytics
{
    /// <summary>
    /// Returns true when the event is one the sender maps, false otherwise.
    /// </summary>
    public interface IAnalyticsSender
    {
        bool Send(IEvent @event, long elapsed);
    }
}
