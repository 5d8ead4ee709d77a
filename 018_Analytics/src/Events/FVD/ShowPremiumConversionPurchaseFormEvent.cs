/*
 * Event carrying one premium format string, fixed at construction and read-only.
 */
namespace Analytics.Events.FVD
{
    public class ShowPremiumConversionPurchaseFormEvent : IEvent
    {
        public ShowPremiumConversionPurchaseFormEvent(string premiumFormat)
        {
            PremiumFormat = premiumFormat;
        }

        public string PremiumFormat { get; }
    }
}
