namespace Analytics.Events.FAC
{
    public class InfinitePackFastSpringOneYearClickEvent : IEvent
    {
    }
}
