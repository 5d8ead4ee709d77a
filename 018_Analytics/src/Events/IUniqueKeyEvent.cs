namespace Analytics.Events
{
    public interface IUniqueKeyEvent : IEvent
    {
        string UniqueKey { get; }
    }
}
