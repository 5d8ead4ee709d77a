namespace Analytics.Events.FVC
{
    /// <summary>
    /// Kept until shutdown; the banner show is reported only if NeedToSend is true by then.
    /// </summary>
    public class MegaPackAdvertisingShow : IDelayedEvent
    {
        public bool NeedToSend { get; set; }
    }
}
