namespace Analytics
{
    /// <summary>
    /// Kept by the sender and sent at shutdown when NeedToSend is true by then.
    /// </summary>
    public interface IDelayedEvent : IEvent
    {
        bool NeedToSend { get; }
    }
}
