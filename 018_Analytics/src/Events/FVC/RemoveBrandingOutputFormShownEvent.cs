namespace Analytics.Events.FVC
{
    public class RemoveBrandingOutputFormShownEvent : IEvent
    {
        public RemoveBrandingOutputFormShownEvent(string format = null)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
