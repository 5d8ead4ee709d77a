namespace Analytics.Events.FAC
{
    public class InfinitePackFastSpringUnlimitedClickEvent : IEvent
    {
    }
}
