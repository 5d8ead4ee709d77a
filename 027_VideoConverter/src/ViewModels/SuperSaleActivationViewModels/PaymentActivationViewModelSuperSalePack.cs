/*
 * Payment activation view model that keeps the base class's price, payment check, statistics and
 * key-setting logic, but replaces the success dialog with whatever the injected notification
 * dialog shower displays.
 */
using Common.DravotoDialogs;
using Common.Models;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using GAnalytics;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.SuperSaleActivationViewModels
{
    public class PaymentActivationViewModelSuperSalePack : PaymentActivationViewModel
    {
        private readonly INotifyDialogShower _notifyDialogShower;
        /// <summary>
        /// Protected, so derived classes can send analytics through the same collector.
        /// </summary>
        protected readonly AnalyticsCollectorBase _collector;

        public PaymentActivationViewModelSuperSalePack(double price, IUrlOpener urlOpener, int minimalDonateInDollars, AnalyticsCollectorBase collector, INotifyDialogShower notifyDialogShower, IPackPaymentChecker packPaymentChecker, IKeyActivationStatisticsSender keyActivationStatisticsSender, ILicenseKeySetter licenseKeySetter) : base(price, urlOpener, minimalDonateInDollars, packPaymentChecker, keyActivationStatisticsSender, licenseKeySetter)
        {
            _collector = collector;
            _packPaymentChecker = packPaymentChecker;
            _notifyDialogShower = notifyDialogShower;
        }

        /// <summary>
        /// Overrides the base success dialog. With an UpSaleDialogShower injected, this shows the
        /// up-sale dialog for the activated pack.
        /// </summary>
        protected override void ShowSuccessDialog()
        {
            _notifyDialogShower.Show();
        }
    }
}
