/*
 * Activation view model for the exit flow. It keeps all behaviour of
 * PaymentActivationViewModelGoldPack and adds one analytics hit in its constructor.
 */
using Common.Statistics;
using Common.Tools;
using GAnalytics.GAnalytics;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    public class PaymentActivationViewModelOnExitFeatures : PaymentActivationViewModelGoldPack
    {
        public PaymentActivationViewModelOnExitFeatures(IPackPriceLoader priceLoader, IProcessStarter processStarter, int minimalDonateInDollars, AnalyticsCollectorBase collector, INotifyDialogShower notifyDialogShower, IPackPaymentChecker packPaymentChecker) : base(priceLoader, processStarter, minimalDonateInDollars, collector, notifyDialogShower, packPaymentChecker)
        {
            // Runs after the base constructor, so the hit fires once per instance when it is
            // created, not when the screen is displayed.
            _collector.Send(new ExitPopupEventHit("exit_popup_ver2_show"));
        }
    }
}
