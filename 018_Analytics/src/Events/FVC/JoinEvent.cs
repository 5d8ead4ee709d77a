namespace Analytics.Events.FVC
{
    public class JoinEvent : IEvent
    {
        public JoinEvent(bool toEnable)
        {
            ToEnable = toEnable;
        }

        public bool ToEnable { get; }
    }
}
