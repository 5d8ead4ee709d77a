namespace Analytics.Events.FVC
{
    public class GiraffeSpeedPackSaleEvent : IEvent
    {
        public GiraffeSpeedPackSaleEvent(string codePaymentSystem)
        {
            CodePaymentSystem = codePaymentSystem;
        }

        public string CodePaymentSystem { get; }
    }
}
