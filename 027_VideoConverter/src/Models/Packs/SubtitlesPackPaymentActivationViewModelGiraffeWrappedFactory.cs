/*
 * Builds subtitles pack activation view models on demand for code that depends on
 * IPaymentActicationViewModelFactory. The constructor stores the services. Each CreateViewModel
 * call reads the current discount price and creates a new view model with its own URL opener,
 * analytics collector and payment checker. The notify dialog shower, license key setter,
 * environment provider and statistics sender are shared by all the view models it creates.
 */
using Common.Monetization;
using Common.Tools;
using Common.Tools.Web;
using GAnalytics.Common;
using VideoConverter.Monetization;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.Models.Packs
{
	public class SubtitlesPackPaymentActivationViewModelGiraffeWrappedFactory : IPaymentActicationViewModelFactory
	{
        /// <summary>
        /// Passed unchanged to each view model as the donation floor in dollars.
        /// </summary>
        private readonly int _minimalDonateInDollars;
        private readonly PackTwoPricesProvider _packPricesProvider;
        /// <summary>
        /// A concrete PaymentCheckerFactory rather than the interface the packs take;
        /// CreateInstance is called once per view model.
        /// </summary>
        private readonly PaymentCheckerFactory _subtitlesPackPaymentChekerFactory;
        private readonly Common.Services.ILicenseKeySetter _licenseKeySetter;
        private readonly CommonNotifyDialogShower _notifyDialogShower;
	    private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
	    private readonly IEnvironmentProvider _environmentProvider;
	    private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;

	    public SubtitlesPackPaymentActivationViewModelGiraffeWrappedFactory(
            int minimalDonateInDollars,
            PackTwoPricesProvider packPricesProvider,
            PaymentCheckerFactory subtitlesPackPaymentChekerFactory,
            Common.Services.ILicenseKeySetter licenseKeySetter,
            CommonNotifyDialogShower notifyDialogShower, IAnalyticsCollectorProvider analyticsCollectorProvider,
	        IEnvironmentProvider environmentProvider,
	        IKeyActivationStatisticsSender keyActivationStatisticsSender
            )
	    {
	        _minimalDonateInDollars = minimalDonateInDollars;
	        _packPricesProvider = packPricesProvider;
	        _subtitlesPackPaymentChekerFactory = subtitlesPackPaymentChekerFactory;
	        _licenseKeySetter = licenseKeySetter;
	        _notifyDialogShower = notifyDialogShower;
	        _analyticsCollectorProvider = analyticsCollectorProvider;
	        _environmentProvider = environmentProvider;
	        _keyActivationStatisticsSender = keyActivationStatisticsSender;
	    }

	    public PaymentActivationViewModel CreateViewModel()
	    {
	        // The price is read at creation time, so a change in the provider's discount price
	        // affects only view models made afterwards.
	        return new PaymentActivationViewModelSubtitlesPack(
	            _packPricesProvider.GetDiscountPrice(), 
                new UrlOpener(), 
                _minimalDonateInDollars,
                _analyticsCollectorProvider.GetInstance(),
                _notifyDialogShower, 
                _subtitlesPackPaymentChekerFactory.CreateInstance(), 
                _keyActivationStatisticsSender, 
                _licenseKeySetter, 
                _environmentProvider);
	    }
	}
}
