/*
 * Runs the super sale banner. The offer appears only when the business feature applies, the shown
 * limit has not been reached, the super sale pack is not licensed, and the user already holds a
 * gold pack or remove-branding license. Show and UnShow keep the persisted shown count and the
 * delayed show event in step. Updates to the remove-branding or super sale license trigger a
 * re-evaluation. Install reports statistics and analytics, then installs the pack. There is no
 * learn-more action, so that button is hidden.
 */
using Common.Features;
using Common.Models;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using GAnalytics.Common;
using GAnalytics.GAnalytics;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public partial class SuperSalePageViewModel : PackPageViewModelBase
    {
        public SuperSalePageViewModel(IDelayedGAnalyticsCollectorWithMapping delayedCollector, IPackFactory superSalePackFactory, int maxShowTime,
            ILicenseChecker goldPackLicenseChecker, ILicenseChecker superSalePackLicenseChecker, ILicenseChecker removeBrandingLicenseChecker, IBusinessFeature feature, IOptions options, IAnalyticsCollector analyticsCollector, IEnvironmentProvider environmentProvider)
            : base(new System.Collections.Generic.List<string> { MiroVia.SuperSaleBannerText }, MiroVia.SuperSaleBannerDescription)
        {
            _superSalePackFactory = superSalePackFactory;
            _maxShowTime = maxShowTime;
            _goldPackLicenseChecker = goldPackLicenseChecker;
            _superSalePackLicenseChecker = superSalePackLicenseChecker;
            _removeBrandingLicenseChecker = removeBrandingLicenseChecker;
            _feature = feature;
            _options = options;
            _analyticsCollector = analyticsCollector;
            _environmentProvider = environmentProvider;

            // Hidden because LearnMore below does nothing.
            LearnMoreVisible = false;

            // This delayed record is the show event. Its NeedToSend flag, set in Show and UnShow,
            // decides whether it is sent.
            _eventRecord = new GAnalytics.Common.DelayedApplicationEventRecord(ApplicationEvents.GGPanelShow);
            delayedCollector.Add(_eventRecord);
            _removeBrandingLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
            _superSalePackLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();

        }

        public override bool NeedToShow()
        {
            // Example: with a maximum of 2 and a count of 1, a user who has only remove branding
            // and no super sale pack sees the offer, while a user with neither license does not.
            return _feature.IsApplicable() &&
                   _options.SuperSaleAlreadyShownTimes < _maxShowTime &&
                   !_superSalePackLicenseChecker.EnsureLicenseIsValid() &&
                   (_goldPackLicenseChecker.EnsureLicenseIsValid() || _removeBrandingLicenseChecker.EnsureLicenseIsValid());
        }

        public override void UnShow()
        {
            _eventRecord.NeedToSend = false;
            // Undoes Show so a withdrawn banner does not use up one of the allowed showings.
            _options.SuperSaleAlreadyShownTimes--;
        }

        public override void Show()
        {
            _eventRecord.NeedToSend = true;
            _options.SuperSaleAlreadyShownTimes++;
        }

        protected override void Install()
        {
            // Sends advertising statistics with the current shown count first, then the click
            // event, and only then installs the pack with source "; From ads".
            new Common.Statistics.StatisticsCollectorBuilder()
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider))
                .SetAdvertisingFields("SuperSalePack", _options.SuperSaleAlreadyShownTimes)
                .GetCollector()
                .SendMessage();

            _analyticsCollector.Send(ApplicationEvents.SuperSaleInstallButtonClick);
            _superSalePackFactory.CreatePack().Install((s) => s + "; From ads", null);
        }

        protected override void LearnMore()
        {
        }
    }
}
