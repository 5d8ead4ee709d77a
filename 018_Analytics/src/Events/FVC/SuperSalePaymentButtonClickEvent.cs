namespace Analytics.Events.FVC
{
    public class SuperSalePaymentButtonClickEvent : IEvent
    {
        public SuperSalePaymentButtonClickEvent(string paymentSystem)
        {
            PaymentSystem = paymentSystem;
        }

        public string PaymentSystem { get; }
    }
}
