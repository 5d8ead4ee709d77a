/*
 * Event carrying a pack name, a payment system and a payment type, all fixed at construction and
 * read-only afterward.
 */
namespace Analytics.Events.FVD.PremiumPack
{
    public class FvdClickPayOnPaymentButtonEvent : IEvent
    {
        public FvdClickPayOnPaymentButtonEvent(string packName, string paySystem, string paymentType)
        {
            PackName = packName;
            PaySystem = paySystem;
            PaymentType = paymentType;
        }

        public string PackName { get; }
        public string PaySystem { get; }
        public string PaymentType { get; }
    }
}
