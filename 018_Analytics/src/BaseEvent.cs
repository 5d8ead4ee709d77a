namespace Analytics
{
    /// <summary>
    /// Base for the main window's menu and button clicks.
    /// </summary>
    public abstract class BaseEvent : IEvent
    {
    }
}
