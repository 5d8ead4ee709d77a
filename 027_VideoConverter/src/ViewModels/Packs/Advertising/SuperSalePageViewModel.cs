/*
 * Runs the super sale advertising page. The page is offered only while the shown counter is below
 * its limit, the mega pack is not installed, the super sale license is not valid, and at least one
 * of the gold, remove-branding or subtitle licenses is valid. License changes for the
 * remove-branding, super sale and subtitle packs call the base advertising update. Show and UnShow
 * switch a delayed analytics record and move the persisted counter up or down by one. Install
 * sends advertising statistics and an analytics event, then creates and installs the super sale
 * pack. The learn-more action is hidden and does nothing.
 */
using Common.Statistics;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.Monetization;
using Common.Tools.Web;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using Common;
using Common.Models.Packs;
using Monetization.Wizards;
using ConverterCommon.Models;
using VideoConverter.Models.Packs;
using VideoConverter.Tools.LicenseManagers;
using global::Monetization.Services;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class SuperSalePageViewModel : PackPageViewModelBase
    {
        private readonly IPackFactory _superSalePackFactory;
        /// <summary>
        /// Upper bound for SuperSaleAlreadyShownTimes; NeedToShow fails once the counter reaches
        /// it.
        /// </summary>
        private readonly int _maxShowTime;
        private readonly DelayedApplicationEventRecord _eventRecord;
        private readonly ILicenseManager _goldPackLicenseChecker;
        private readonly ILicenseManager _superSalePackLicenseChecker;
        private readonly ILicenseManager _removeBrandingLicenseChecker;
        private readonly ILicenseManager _subtitlePackLicenseChecker;
        private readonly IOptions _options;
        private readonly IAnalyticsCollector _analyticsCollector;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IPackRegistry _packRegistry;
        private readonly ApplicationSettings _applicationSettings;

        public SuperSalePageViewModel(IDelayedGAnalyticsCollectorWithMapping delayedCollector, IPackFactory superSalePackFactory, int maxShowTime, ILicenseManagers licenseManagers, IOptions options, IAnalyticsCollector analyticsCollector, IEnvironmentProvider environmentProvider, IPackRegistry packRegistry, ApplicationSettings applicationSettings)
            : base(new System.Collections.Generic.List<string> { MiroVia.SuperSaleBannerText }, MiroVia.SuperSaleBannerDescription)
        {
            _superSalePackFactory = superSalePackFactory;
            _maxShowTime = maxShowTime;
            _goldPackLicenseChecker = licenseManagers.GoldPackLicenseManager;
            _superSalePackLicenseChecker = licenseManagers.SuperSalePackLicenseManager;
            _removeBrandingLicenseChecker = licenseManagers.RemoveBrandingLicenseManager;
            _subtitlePackLicenseChecker = licenseManagers.SubtitlePackLicenseManager;

            _options = options;
            _analyticsCollector = analyticsCollector;
            _environmentProvider = environmentProvider;
            _packRegistry = packRegistry;
            _applicationSettings = applicationSettings;
            // The learn-more control is hidden because LearnMore has no body.
            LearnMoreVisible = false;
            // Show sets NeedToSend on this record and UnShow clears it; the delayed collector
            // holds the record from construction on.
            _eventRecord = new DelayedApplicationEventRecord(ApplicationEvents.SuperSalePackAdvertisingShow, false);
            delayedCollector.Add(_eventRecord);
            _removeBrandingLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
            _superSalePackLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
            _subtitlePackLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
        }

        private bool IsMegaPackActivated()
        {
            // The mega pack counts only when the registry reports it as installed, with no license
            // check.
            return _packRegistry.GetPack<global::Monetization.Packs.MegaPack>().IsInstalled;
        }

        public override bool NeedToShow()
        {
            // The && chain short-circuits, so once the counter reaches the limit no pack or
            // license check runs. Example: max 2, shown 0, no mega pack, no super sale license and
            // a valid subtitle license gives true. With no gold, remove-branding or subtitle
            // license the result is false.
            return _options.SuperSaleAlreadyShownTimes < _maxShowTime &&
                !IsMegaPackActivated() &&
                !_superSalePackLicenseChecker.EnsureLicenseIsValid() &&
                (_goldPackLicenseChecker.EnsureLicenseIsValid()
                       || _removeBrandingLicenseChecker.EnsureLicenseIsValid()
                       || _subtitlePackLicenseChecker.EnsureLicenseIsValid());
        }

        public override void UnShow()
        {
            _eventRecord.NeedToSend = false;

            // Undoes the increment made by Show, so a withdrawn display is not counted.
            _options.SuperSaleAlreadyShownTimes -= 1;
        }

        public override void Show()
        {
            _eventRecord.NeedToSend = true;

            _options.SuperSaleAlreadyShownTimes += 1;
        }

        protected override void Install()
        {
            // The statistics message carries the current shown count under the "SuperSalePack"
            // label.
            new StatisticsCollectorBuilder(_applicationSettings.UserID)
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider, _applicationSettings))
                .SetAdvertisingFields("SuperSalePack", _options.SuperSaleAlreadyShownTimes)
                .GetCollector()
                .SendMessage();
            _analyticsCollector.Send(ApplicationEvents.SuperSalePackAdvertisingOnInstallationScreen);
            // If installation fails, a UrlOpener handles it. The "; From ads" string is passed to
            // Install together with a null second argument.
            _superSalePackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(new UrlOpener()).Install("; From ads", null);
        }

        /// <summary>
        /// Empty by design: the constructor hides the learn-more control.
        /// </summary>
        protected override void LearnMore()
        {
        }
    }
}
