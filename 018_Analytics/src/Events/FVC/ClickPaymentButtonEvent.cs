using System;

namespace Analytics.Events.FVC
{
    public class ClickPaymentButtonEvent : IEvent
    {
        public ClickPaymentButtonEvent(string packName, string paymentSystem, string offerType, string features)
            : this(packName, paymentSystem, offerType, Guid.Empty, null, features)
        {
        }

        public ClickPaymentButtonEvent(string packName, string paymentSystem, string offerType, Guid paramId,
            string location, string features)
        {
            PackName = packName;
            PaymentSystem = paymentSystem;
            OfferType = offerType;
            ParamId = paramId;
            Location = location;
            Features = features;
        }

        public string PackName { get; }
        public string PaymentSystem { get; }
        public string OfferType { get; }
        public Guid ParamId { get; }
        public string Location { get; }
        public string Features { get; }
    }
}
