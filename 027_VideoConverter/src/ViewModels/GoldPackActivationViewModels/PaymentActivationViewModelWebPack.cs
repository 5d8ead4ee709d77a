/*
 * Payment activation view model for the web pack. It passes price, URL opener, minimum donation
 * and key services to PaymentActivationViewModel, and it overrides only the success dialog and the
 * thank-you text.
 */
using Common.Tools;
using Common.Tools.Web;
using Common.Models;
using GAnalytics;
using VideoConverter.Tools;
using Common.DravotoDialogs;
using ConverterCommon.Statistics;
using Common.Services;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    public class PaymentActivationViewModelWebPack: PaymentActivationViewModel
    {
        readonly ICommonNotifyDialogShower _notifyDialogShower;
	    
        public PaymentActivationViewModelWebPack(double price, IUrlOpener urlOpener, int minimalDonateInDollars, 
            ICommonNotifyDialogShower notifyDialogShower, IPackPaymentChecker packPaymentChecker, 
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            ILicenseKeySetter licenseKeySetter)
            : base(price, urlOpener, minimalDonateInDollars,
            packPaymentChecker,
            keyActivationStatisticsSender,
            licenseKeySetter)
        {
            // The base member is assigned here too, after the base already received the same
            // checker.
            _packPaymentChecker = packPaymentChecker;
            _notifyDialogShower = notifyDialogShower;            
        }

        protected override void ShowSuccessDialog()
        {
             // The current Key decides the notice when the shower is a CommonNotifyDialogShower.
             _notifyDialogShower.Show(Key);
        }

        public override string ThankYouText => MiroVia.TbThanks;
    }
}
