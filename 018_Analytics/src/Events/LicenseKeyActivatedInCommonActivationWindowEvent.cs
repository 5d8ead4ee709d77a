namespace Analytics.Events
{
    public class LicenseKeyActivatedInCommonActivationWindowEvent : IEvent
    {
        public LicenseKeyActivatedInCommonActivationWindowEvent(string applicationShortName)
        {
            ApplicationShortName = applicationShortName;
        }

        public string ApplicationShortName { get; }
    }
}
