/*
 * A payment-activation view model whose GetFinalPrice override takes the final price straight from
 * the Price text. The constructor only forwards its arguments to
 * PaymentActivationViewModelGoldPack.
 */
using ConverterCommon.Statistics;

using VideoConverter.Tools;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    class PaymentActivationViewModelTwoPricesRemoveBranding : PaymentActivationViewModelGoldPack
    {
        protected override double GetFinalPrice()
        {
            double dbl;
            // Parsing follows the current culture. On failure dbl stays 0, so an empty or
            // non-numeric Price gives 0, while "19" gives 19.0.
            double.TryParse(this.Price, out dbl);

            return dbl;
        }

        public PaymentActivationViewModelTwoPricesRemoveBranding(
            IPackPriceLoader priceLoader,
            Common.Tools.IProcessStarter processStarter,
            int minimalDonateInDollars,
            GAnalytics.AnalyticsCollectorBase collector,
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
    }
}
