/*
 * Decides when the subtitles pack advertising banner may appear and handles its install and
 * learn-more actions. NeedToShow is true only for a non-business build whose subtitle pack license
 * is not valid and whose stored shown-count is below the cap. Show and UnShow move that count,
 * kept in the options, up and down by one. Install reports the promotion and the current
 * shown-count, then starts the selling wizard. LearnMore opens the pack site with a fresh
 * identifier that is also sent to the intermediate analytics sender.
 */
using System.Collections.Generic;
using System.Windows;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Events.FVC.MainWindowEvents;
using Common;
using Common.Statistics;
using Common.Tools;
using Common.Tools.Web;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using Monetization.Wizards;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public partial class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        #region Public methods

        public SubtitlesPackPageViewModel(
            int maxShowCountForPacks, IAnalytics analytics, IAnalytics oneTimeAnalytics, IOptions options, ILicenseManagers licenseManagers,
            IEnvironmentProvider environmentProvider, IWebPaymentAnalyticsSender intermediateAnalyticsSender,
            ISellingWizardsManager sellingWizardsManager, ApplicationSettings applicationSettings, bool isBusiness)
            : base(
                new List<string>
                {
                    MiroVia.MsgTextEditSubtitlesEasyWay,
                    MiroVia.MsgTextEditSubtitlesSizeAndFont
                }, MiroVia.MsgTextMoreCoolFeatures)
        {
            _licenseManagers = licenseManagers;
            // A license change on the subtitle pack re-runs the advertising update, so the banner
            // can be re-evaluated once a license becomes valid.
            _licenseManagers.SubtitlePackLicenseManager.LicenseUpdated += (s, e) => OnUpdateAdvertising();
            _maxShowTimes = maxShowCountForPacks;
            _analytics = analytics;
            _oneTimeAnalytics = oneTimeAnalytics;
            _options = options;
            _environmentProvider = environmentProvider;
            _intermediateAnalyticsSender = intermediateAnalyticsSender;
            _sellingWizardsManager = sellingWizardsManager;
            _applicationSettings = applicationSettings;
            _isBusiness = isBusiness;
        }

        public override bool NeedToShow()
        {
            // The && chain short-circuits, so business builds never query the license. Example:
            // with a cap of 3, a count of 2 still shows the banner and a count of 3 hides it.
            return !_isBusiness && !_licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid() && _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
        }

        public override void Show()
        {
            // Each Show raises the count that NeedToShow compares with the cap, and the one-time
            // analytics event is sent here.
            _options.SubtitlesPackAlreadyShownTimes++;
            _oneTimeAnalytics.HandleEvent(new SubtitlesPackBannerShowEvent());
        }

        public override void UnShow()
        {
            // Reverses one Show, so a show that is withdrawn does not use up one of the capped
            // showings.
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        #endregion

        #region Protected methods

        protected override void Install()
        {
            _analytics.HandleEvent(new MainWindowEvents.Promotion(PromotionType.SubtitlesPack));
            // The advertising message carries the shown-count as it stands now, including any
            // increment made by Show.
            new StatisticsCollectorBuilder(_applicationSettings.UserID)
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider, _applicationSettings))
                .SetAdvertisingFields("SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes)
                .GetCollector().SendMessage();

            _analytics.HandleEvent(new SubtitlesPackBannerInstallClickedEvent());
            _sellingWizardsManager.StartSubtitlesPackSellingWizard(SubtitlesPackPurchaseFormSource.Banner);
        }

        protected override void LearnMore()
        {
            // The same GUID goes to the analytics sender and into the URL, so the site visit and
            // the sent event share one identifier.
            var id = System.Guid.NewGuid();
            _intermediateAnalyticsSender.Send(id);

            var builder = new System.UriBuilder(MiroVia.SubtitlesPackSiteUrl);
            var token = new TargetObject<string>(id.ToString());
            // Assigning Query replaces any query string already present in the site URL with the
            // single "target" parameter.
            builder.Query = HelperUri.CreateQuery("target",
                ObjectToBase64EncodedJsonSerializator.Serialize(token));
            new UrlOpener().OpenUrl(builder.Uri);
        }

        #endregion
    }
}
