namespace Analytics.Events.FVC
{
    public class ClickContinueOnRemoveBrandingPopupEvent : IEvent
    {
        public ClickContinueOnRemoveBrandingPopupEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
