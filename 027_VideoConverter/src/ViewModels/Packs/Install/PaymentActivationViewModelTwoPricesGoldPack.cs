/*
 * A gold-pack payment-activation view model whose final price is the Price text parsed as a
 * number. The constructor only forwards its arguments to PaymentActivationViewModelGoldPack.
 */
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.Tools;

using ConverterCommon.Statistics;

namespace VideoConverter.ViewModels.Packs.Install
{
    class PaymentActivationViewModelTwoPricesGoldPack : PaymentActivationViewModelGoldPack
    {
        public PaymentActivationViewModelTwoPricesGoldPack(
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

        protected override double GetFinalPrice()
        {
            double dbl;
            // If Price fails to parse, dbl stays 0 and becomes the final price. Parsing follows
            // current-culture rules.
            double.TryParse(this.Price, out dbl);

            return dbl;
        }
    }
}
