/*
 * Drives a promotional banner for the subtitles pack. NeedToShow gates it on a non-business build,
 * an invalid pack license and a persisted display counter. Show and UnShow move that counter up
 * and down. Install and LearnMore handle the banner's two actions: reporting the click and
 * starting a purchase, or opening the product site with a tracking identifier. A license change on
 * the pack's license manager re-runs the advertising update.
 */
using System;
using System.Collections.Generic;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Statistics;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.Web;
using ConverterCommon.Models;
using Monetization.Wizards;
using VideoConverter.Tools.LicenseManagers;
using Dravoto.ConverterCommon.Data;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public partial class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        public SubtitlesPackPageViewModel(int maxShowCountForPacks,
            Action<SubtitlesPackPurchaseFormSource> installSubtitlesPack,
            IAnalytics analytics, IOptions options, ILicenseManagers licenseManagers,
            IEnvironmentProvider environmentProvider, IWebPaymentAnalyticsSender intermediateAnalyticsSender,
            ApplicationSettings applicationSettings, bool isBusiness)
            : base(
                new List<string> {MiroVia.MsgTextEditSubtitlesEasyWay, MiroVia.MsgTextEditSubtitlesSizeAndFont},
                MiroVia.MsgTextMoreCoolFeatures)
        {
            _licenseManagers = licenseManagers;
            // The handler keeps the banner in step with the license, so a newly valid license can
            // hide it through NeedToShow.
            _licenseManagers.SubtitlePackLicenseManager.LicenseUpdated += (s, e) => OnUpdateAdvertising();
            _maxShowTimes = maxShowCountForPacks;
            _installSubtitlesPack = installSubtitlesPack;
            _analytics = analytics;
            _options = options;
            _environmentProvider = environmentProvider;
            _intermediateAnalyticsSender = intermediateAnalyticsSender;
            _applicationSettings = applicationSettings;
            _isBusiness = isBusiness;
        }

        public override bool NeedToShow()
        {
            // With _maxShowTimes 3 and a stored count of 2, the banner shows; after the next Show
            // the count is 3 and this returns false.
            return !_isBusiness && !_licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid() && _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
        }

        public override void Show()
        {
            _options.SubtitlesPackAlreadyShownTimes++;
            // The counter grows on every Show, but the show analytics event is sent only while
            // _hasBeenSent is unset.
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _analytics.HandleEvent(new SubtitlesPackBannerShowEvent());
            }
        }

        public override void UnShow()
        {
            // Undoes the Show increment so that a withdrawn banner does not use up one of the
            // allowed displays.
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        protected override void Install()
        {
            // The advertising statistics carry the current display count, which records how many
            // showings came before the click.
            new StatisticsCollectorBuilder(_applicationSettings.UserID)
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider,
                    _applicationSettings))
                .SetAdvertisingFields("SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes)
                .GetCollector()
                .SendMessage();
            _analytics.HandleEvent(new SubtitlesPackBannerInstallClickedEvent());
            _installSubtitlesPack(SubtitlesPackPurchaseFormSource.WithPromo);
        }

        protected override void LearnMore()
        {
            // The same identifier goes to the analytics sender and into the page query, which
            // links the visit to this click.
            var intermediateTargetId = Guid.NewGuid();
            _intermediateAnalyticsSender.Send(intermediateTargetId);

            var uriBuilder = new UriBuilder(MiroVia.SubtitlesPackSiteUrl);
            // The identifier is wrapped in an object, serialized, and passed as the single
            // "target" query parameter.
            var target = ObjectToBase64EncodedJsonSerializator.Serialize(new { id = intermediateTargetId.ToString() });
            uriBuilder.Query = HelperUri.CreateQuery("target", target);
            var urlOpener = new UrlOpener();
            urlOpener.OpenUrl(uriBuilder.Uri);
        }
    }
}
