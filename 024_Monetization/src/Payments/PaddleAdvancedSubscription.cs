namespace Monetization.Payments
{
    public class PaddleAdvancedSubscription : IAdvancedSubscription
    {
        public decimal FirstPeriodPrice { get; set; }
        public decimal NextPeriodPrice { get; set; }
    }
}
