using Monetization.Payments;

namespace Monetization.Services
{
    public interface IInAppOpener
    {
        void OpenInApp(string primaryPaymentLink, string standByPaymentLink, IPaymentInfo paymentInfo, out bool isCompleted);

        void OpenInApp(string primaryPaymentLink, IPaymentInfo paymentInfo, string paymentSystemTwoLetters);
    }
}
