/*
 * Payment activation view model for the super speed pack. It hands the price, URL opener, minimum
 * donation and key services to PaymentActivationViewModel. It overrides the success dialog, the
 * analytics message and the thank-you text, all driven by the base's Key and Price.
 */
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.Tools.Web;
using ConverterCommon.Statistics;
using Common.Models;
using Common.DravotoDialogs;
using VideoConverter.Tools;
using Common.Services;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    public class PaymentActivationViewModelSuperSpeedPack : PaymentActivationViewModel
    {
        readonly ICommonNotifyDialogShower _notifyDialogShower;
        readonly IEnvironmentProvider _environmentProvider;
        
        public PaymentActivationViewModelSuperSpeedPack(double price, IUrlOpener urlOpener, int minimalDonateInDollars,
            ICommonNotifyDialogShower notifyDialogShower, IPackPaymentChecker packPaymentChecker, 
            IKeyActivationStatisticsSender keyActivationStatisticsSender, ILicenseKeySetter licenseKeySetter,
            IEnvironmentProvider environmentProvider)
            : base(price, urlOpener, minimalDonateInDollars, packPaymentChecker, keyActivationStatisticsSender, licenseKeySetter)
        {
            // _packPaymentChecker is a base member. It is set here as well, after the base
            // constructor has already received the same checker.
            _packPaymentChecker = packPaymentChecker;
            _notifyDialogShower = notifyDialogShower;
            _environmentProvider = environmentProvider;
        }

        protected override void SendAnalytics()
        {
            // Each call builds a new collector, fills it with the current Key and Price, and sends
            // one message through the environment's GoldPack sender.
            new FvcStatisticsCollectorBuilder()
                .WithStatisticsSender(new StatisticsSenders(_environmentProvider).GoldPack)
                .SetGoldPackActivationThroughDonate(Key, Price)
                .GetCollector()
                .SendMessage();
        }

        protected override void ShowSuccessDialog()
        {
            // The key is passed on, so a CommonNotifyDialogShower can pick the super-sale notice
            // when the key validates.
            _notifyDialogShower.Show(Key);
        }

        public override string ThankYouText => MiroVia.SuperSpeedPackThanks;
    }
}
