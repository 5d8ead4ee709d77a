namespace Analytics.Events.FAC
{
    public class InfinitePackShowBarrierEvent : IEvent
    {
    }
}
