/*
 * Event carrying a pack name and a payment system string, both fixed at construction and
 * read-only.
 */
namespace Analytics.Events.FVD.PremiumPack
{
    public class FvdClickDiscountPayOnPaymentButtonEvent : IEvent
    {
        public FvdClickDiscountPayOnPaymentButtonEvent(string packName, string paySystem)
        {
            PackName = packName;
            PaySystem = paySystem;
        }

        public string PackName { get; }
        public string PaySystem { get; }
    }
}
