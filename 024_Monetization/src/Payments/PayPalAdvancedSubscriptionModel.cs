namespace Monetization.Payments
{
    /// <summary>
    /// PayPal subscription terms: a first period at its own price, then the regular price.
    /// </summary>
    public class PayPalAdvancedSubscriptionModel
    {
        public decimal FirstPaymentPrice { get; set; }
        public int FirstPeriodLength { get; set; }
        public string FirstPeriodTimeUnit { get; set; }
        public decimal AfterPaymentPrice { get; set; }
    }
}
