namespace Analytics.Events.FVC
{
    public class GiraffeWebPackSaleEvent : IEvent
    {
        public GiraffeWebPackSaleEvent(string codePaymentSystem)
        {
            CodePaymentSystem = codePaymentSystem;
        }

        public string CodePaymentSystem { get; }
    }
}
