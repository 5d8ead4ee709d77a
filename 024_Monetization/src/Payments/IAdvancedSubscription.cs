namespace Monetization.Payments
{
    public interface IAdvancedSubscription
    {
        decimal FirstPeriodPrice { get; }
        decimal NextPeriodPrice { get; }
    }
}
