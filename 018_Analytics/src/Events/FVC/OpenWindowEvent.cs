namespace Analytics.Events.FVC
{
    public class OpenWindowEvent : IEvent
    {
        public OpenWindowEvent(string windowName)
        {
            WindowName = windowName;
        }

        public string WindowName { get; }
    }
}
