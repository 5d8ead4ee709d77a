/*
 * Runs the promotion page for a subtitles pack: it decides whether the page may appear, counts
 * each display in the shared options, and acts on the user's install or learn-more choice. The
 * page is allowed only for non-business users without a valid subtitle-pack license and below a
 * display cap. Install reports statistics and then installs the pack, while LearnMore opens the
 * pack site tagged with a fresh identifier.
 */
using System;
using System.Collections.Generic;
using Common.Models;
using Common.Models.Packs;
using Common.Statistics;
using Common.Tools;
using Common.Tools.Monetization;
using Common.Tools.Web;
using ConverterCommon.Models;
using GAnalytics.Common;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        public SubtitlesPackPageViewModel(int maxShowCountForPacks, IPackFactory subtitlesPackFactory, IAnalyticsCollectorProvider collectorProvider, IOptions options, ILicenseManagers licenseManagers, IEnvironmentProvider environmentProvider, IWebPaymentAnalyticsSender intermediateAnalyticsSender,
                                                            bool isBusiness) : base(new List<string>()
                                                                                        {
                                                                                            MiroVia.MsgTextEditSubtitlesEasyWay,
                                                                                            MiroVia.MsgTextEditSubtitlesSizeAndFont
                                                                                        }, MiroVia.MsgTextMoreCoolFeatures)
        {
            _licenseManagers = licenseManagers;
            // Every LicenseUpdated event from the subtitle-pack license manager calls
            // OnUpdateAdvertising.
            _licenseManagers.SubtitlePackLicenseManager.LicenseUpdated += (s, e) => OnUpdateAdvertising();
            _maxShowTimes = maxShowCountForPacks;
            _collectorProvider = collectorProvider;
            _options = options;
            _environmentProvider = environmentProvider;
            _intermediateAnalyticsSender = intermediateAnalyticsSender;
            _isBusiness = isBusiness;
            _subtitlesPackFactory = subtitlesPackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(new UrlOpener());
        }

        public override bool NeedToShow()
        {
            // With a cap of 3, a shown count of 2 still allows the page and a count of 3 blocks
            // it.
            return !_isBusiness && !_licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid() && _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
        }

        public override void Show()
        {
            _options.SubtitlesPackAlreadyShownTimes++;
            // The counter grows on every Show, but the v20Virtual event goes out at most once per
            // instance.
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _collectorProvider.GetInstance().Send(ApplicationEvents.v20Virtual);
            }
        }

        public override void UnShow()
        {
            // Undoes one Show's increment so that a withdrawn display doesn't count toward the
            // cap; the one-time event flag stays set.
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        protected override void Install()
        {
            // The advertising statistics carry the display count as it stands at install time.
            new StatisticsCollectorBuilder()
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider))
                .SetAdvertisingFields("SubtitlesPack",
                                    _options.SubtitlesPackAlreadyShownTimes)
                .GetCollector()
                .SendMessage();
            _collectorProvider.GetInstance().Send(ApplicationEvents.v20Elite);
            // The selector returns the same fixed string for any input.
            _subtitlesPackFactory.Install((s) => "2_prices_install", null);
        }

        protected override void LearnMore()
        {
            // The same identifier goes to the analytics sender and, as Base64-encoded JSON, into
            // the link's target parameter, tying the site visit to that record.
            var guid = Guid.NewGuid();
            _intermediateAnalyticsSender.Send(guid);

            var urlBuilder = new UriBuilder(_subtitlesPackFactory.PackSiteUri);
            var target = ObjectToBase64EncodedJsonSerializator.Serialize(new {uid = guid.ToString()});
            // Setting Query replaces any query already present on PackSiteUri.
            urlBuilder.Query = HelperUri.CreateQuery("target", target);

            new UrlOpener().OpenUrl(urlBuilder.Uri);
        }
    }
}
