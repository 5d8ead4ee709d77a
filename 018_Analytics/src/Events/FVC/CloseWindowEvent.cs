namespace Analytics.Events.FVC
{
    public class CloseWindowEvent : IEvent
    {
        public CloseWindowEvent(string windowName)
        {
            WindowName = windowName;
        }

        public string WindowName { get; }
    }
}
