/*
 * Runs the gold pack advertising page. It decides whether the page is shown, counts how often it
 * has been shown and reports shows and installs to analytics. The page is hidden for business
 * builds, once the gold pack license is valid, and after the shown count in the options reaches
 * the maximum. A one-time show event sits in the delayed collector, and Show and UnShow switch
 * whether that event is sent. Any license update asks the base class to re-evaluate the
 * advertising.
 */
using Common.Models;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Tools;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    /// <summary>
    /// Advertising
    /// </summary>
    public partial class GoldPackPageViewModel : PackPageViewModelBase
    {
        public GoldPackPageViewModel(IDelayedGAnalyticsCollector<OnceSendParameter> delayedCollector, int maxShowTime,
            IPackFactory golPackFactory, ILicenseChecker goldPackLicenseChecker, IAnalyticsCollectorProvider analyticsCollectorProvider, ConverterCommon.Models.IOptions options, IEnvironmentProvider environmentProvider, bool isBusiness)
            : base(new System.Collections.Generic.List<string> { MiroVia.MsgFastVideoConversion }, MiroVia.MsgTextMoreCoolFeatures)
        {
            _goldPackLicenseChecker = goldPackLicenseChecker;

            // A license change, such as the pack being installed, triggers OnUpdateAdvertising so
            // the page can hide itself.
            _goldPackLicenseChecker.LicenseUpdated += (s, a) =>
            {
                OnUpdateAdvertising();
            };
            _maxShowTime = maxShowTime;
            _golPackFactory = golPackFactory;
            // This parameter is registered with the delayed collector below, so only its
            // ShouldSend flag at send time decides whether the show event goes out.
            _showParameter = new OnceSendParameter(new EventHit("Sales Pipeline", "Gold Pack Advertising Show"));
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _options = options;
            _environmentProvider = environmentProvider;
            _isBusiness = isBusiness;
            delayedCollector.Add(_showParameter);
        }

        public override bool NeedToShow()
        {
            var goldPackIsntalled = _goldPackLicenseChecker.EnsureLicenseIsValid();
            // Example: with a maximum of 3, a non-business user without the pack sees the page
            // while the shown count is 0, 1 or 2.
            return (!_isBusiness && !goldPackIsntalled && _options.GoldPackAlreadyShownTimes < _maxShowTime);
        }

        public override void UnShow()
        {
            // Reverses Show, so a page that is withdrawn neither counts toward the limit nor sends
            // its show event.
            _showParameter.ShouldSend = false;
            _options.GoldPackAlreadyShownTimes--;
        }

        public override void Show()
        {
            _showParameter.ShouldSend = true;
            _options.GoldPackAlreadyShownTimes++;
            // The "show_banner" event is sent at most once for each instance of this view model.
            // The persisted counter still increments on every show.
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _analyticsCollectorProvider.GetInstance().Send(new EventHit("Sales Pipeline", "show_banner"));
            }
        }

        protected override void Install()
        {
            // Reports the click with the number of times the page has been shown before it sends
            // the analytics event and starts the install.
            new Common.Statistics.StatisticsCollectorBuilder()
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider))
                .SetAdvertisingFields("GoldPack", _options.GoldPackAlreadyShownTimes)
                .GetCollector()
                .SendMessage();

            _analyticsCollectorProvider.GetInstance().Send(new EventHit("Sales Pipeline", "clicked_install"));
            _showParameter.Freeze();
            _golPackFactory.CreatePack().Install((s) => s + "; From ads", null);
        }

        protected override void LearnMore()
        {
            _golPackFactory.CreatePack().LearnMore();
        }
    }
}
