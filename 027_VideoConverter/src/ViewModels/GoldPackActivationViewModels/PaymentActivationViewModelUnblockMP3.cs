using Common.Tools;
using Common.Tools.Web;
using GAnalytics;
using GAnalytics.Common;
using VideoConverter.Tools;
using Common.Models;
using Common.Services;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    /// <summary>
    /// This is a Gold Pack payment screen whose only addition is an analytics event sent when it is
    /// constructed.
    /// </summary>
    public class PaymentActivationViewModelUnblockMP3 : PaymentActivationViewModelGoldPack
    {
        public PaymentActivationViewModelUnblockMP3(double price, IUrlOpener urlOpener, int minimalDonateInDollars, 
            AnalyticsCollectorBase collector, CommonNotifyDialogShower notifyDialogShower,
            IPackPaymentChecker packPaymentChecker, IKeyActivationStatisticsSender keyActivationStatisticsSender,
            ILicenseKeySetter licenseKeySetter, IEnvironmentProvider environmentProvider)
            : base(price, urlOpener, minimalDonateInDollars, collector, notifyDialogShower, packPaymentChecker, keyActivationStatisticsSender, licenseKeySetter, environmentProvider)
        {
            // This is sent once per instance, at construction, after the base constructor has set
            // _collector.
            _collector.Send(ApplicationEvents.UnblockMp3DonationLinkOpened);
        }
    }
}
