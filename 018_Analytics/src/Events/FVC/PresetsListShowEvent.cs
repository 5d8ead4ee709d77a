namespace Analytics.Events.FVC
{
    public class PresetsListShowEvent : IEvent
    {
        public PresetsListShowEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
