/*
 * The view model used by the two-price branch of UnblockMP3Pack.Install. It forwards every
 * constructor argument to PaymentActivationViewModelGoldPack and reports the parsed Price text as
 * the final price.
 */
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.Tools;

using GAnalytics;

namespace VideoConverter.ViewModels.Packs.Install
{
    class PaymentActivationViewModelTwoPricesPackUnblockMP3 : PaymentActivationViewModelGoldPack
    {
        public PaymentActivationViewModelTwoPricesPackUnblockMP3(
            IPackPriceLoader priceLoader,
            Common.Tools.IProcessStarter processStarter,
            int minimalDonateInDollars,
            AnalyticsCollectorBase collector,
            INotifyDialogShower notifyDialogShower,
            Common.Tools.IPackPaymentChecker packPaymentChecker)
            : base(
            priceLoader,
            processStarter,
            minimalDonateInDollars,
            collector,
            notifyDialogShower,
            packPaymentChecker)
        {
        }

        protected override double GetFinalPrice()
        {
            double dbl;
            // A Price of "9" gives 9.0, while a null or non-numeric Price gives 0, because
            // TryParse leaves its output at zero.
            double.TryParse(this.Price, out dbl);

            return dbl;
        }
    }
}
