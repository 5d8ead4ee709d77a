using Common.Tools;

namespace Common.Monetization
{
    public interface IPaymentFactory
    {
        IWebPayment GetPayPalPayment();

        IWebPayment GetCardWebPayment();
    }
}
