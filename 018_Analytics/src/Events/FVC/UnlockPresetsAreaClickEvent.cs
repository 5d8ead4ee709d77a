namespace Analytics.Events.FVC
{
    public class UnlockPresetsAreaClickEvent : IEvent
    {
        public UnlockPresetsAreaClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
