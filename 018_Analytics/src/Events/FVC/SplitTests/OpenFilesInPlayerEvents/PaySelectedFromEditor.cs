namespace Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents
{
    public class PaySelectedFromEditor : IEvent
    {
        public PaySelectedFromEditor(string paymentInformation, string paymentSystem)
        {
            PaymentInformation = paymentInformation;
            PaymentSystem = paymentSystem;
        }

        public string PaymentInformation { get; }
        public string PaymentSystem { get; }
    }
}
