/*
 * Enumerates whether a payment view uses one button or two.
 */
namespace Monetization.Model
{
    public enum PaymentButtonCountsVariants
    {
        OneButton,
        TwoButtons
    }
}
