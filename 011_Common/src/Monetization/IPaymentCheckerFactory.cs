using Common.Tools;

namespace Common.Monetization
{
    public interface IPaymentCheckerFactory
    {
        IPackPaymentChecker CreateInstance();
    }
}
