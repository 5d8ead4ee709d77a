namespace Analytics.Events.FVC
{
    public class OpenCheckoutInBrowserEvent : IEvent
    {
        public OpenCheckoutInBrowserEvent(string product, string paymentSystem, string offerType,
            string purchaseFormSource, string features)
        {
            Product = product;
            PaymentSystem = paymentSystem;
            OfferType = offerType;
            PurchaseFormSource = purchaseFormSource;
            Features = features;
        }

        public string Product { get; }
        public string PaymentSystem { get; }
        public string OfferType { get; }
        public string PurchaseFormSource { get; }
        public string Features { get; }
    }
}
