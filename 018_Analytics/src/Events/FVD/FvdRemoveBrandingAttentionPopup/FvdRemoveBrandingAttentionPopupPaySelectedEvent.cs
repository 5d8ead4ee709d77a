/*
 * Event carrying a payment system string and a payment information string. Both are set by the
 * constructor and have public setters, so they can change later.
 */
namespace Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup
{
    public class FvdRemoveBrandingAttentionPopupPaySelectedEvent : IEvent
    {
        public FvdRemoveBrandingAttentionPopupPaySelectedEvent(string paymentSystem, string paymentInformation)
        {
            PaymentSystem = paymentSystem;
            PaymentInformation = paymentInformation;
        }

        public string PaymentSystem { get; set; }
        public string PaymentInformation { get; set; }
    }
}
