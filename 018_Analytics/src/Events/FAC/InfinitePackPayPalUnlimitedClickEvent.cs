namespace Analytics.Events.FAC
{
    public class InfinitePackPayPalUnlimitedClickEvent : IEvent
    {
        public InfinitePackPayPalUnlimitedClickEvent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }
}
