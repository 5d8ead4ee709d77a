/*
 * Holds the result of a remote payment-experiment request: the assigned variant and the payment
 * link. The provider may leave either one empty.
 */
namespace VideoConverter.Monetization.PaymentExperiment
{
    public class PaymentExperiment
    {
        public PaymentExperiment(string variant, string link)
        {
            Variant = variant;
            Link = link;
        }

        public string Variant { get; }
        public string Link { get; }
    }
}
