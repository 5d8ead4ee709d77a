namespace Analytics
{
    public interface IAnalytics
    {
        void HandleEvent(IEvent @event);

        long GetElapsedMillis();
    }
}
