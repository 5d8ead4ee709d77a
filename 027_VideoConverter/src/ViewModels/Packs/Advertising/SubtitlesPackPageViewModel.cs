/*
 * Drives an advertising page for a subtitles pack. NeedToShow decides visibility from a business
 * flag, the subtitle pack license and a show counter kept in the options object. Show and UnShow
 * move that counter up and down, and Show sends an analytics event at most once per instance.
 * Install reports advertising statistics and then calls the install callback. LearnMore opens the
 * pack's site with a GUID that it also passes to the web payment analytics sender. A license
 * update on the subtitle pack triggers OnUpdateAdvertising.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.ApplicationStrings;
using Common.Statistics;
using Common.Tools;
using Common.Tools.Web;
using ConverterCommon.Models;
using GAnalytics.Common;
using Monetization.Wizards;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public partial class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        public SubtitlesPackPageViewModel(
            int maxShowCountForPacks,
            Action<SubtitlesPackPurchaseFormSource> installSubtitlesPack,
            IAnalyticsCollectorProvider collectorProvider,
            IOptions options,
            ILicenseManagers licenseManagers,
            IEnvironmentProvider environmentProvider,
            IWebPaymentAnalyticsSender intermediateAnalyticsSender,
            ApplicationSettings applicationSettings,
            bool isBusiness)
            : base(new List<string>
                       {
                           MiroVia.MsgTextEditSubtitlesEasyWay,
                           MiroVia.MsgTextEditSubtitlesSizeAndFont
                       }, MiroVia.MsgTextMoreCoolFeatures)
        {
            _licenseManagers = licenseManagers;
            // The handler lambda is not stored, so this subscription cannot be removed later and
            // lasts as long as the license manager holds it.
            _licenseManagers.SubtitlePackLicenseManager.LicenseUpdated += (s, e) => OnUpdateAdvertising();
            _maxShowTimes = maxShowCountForPacks;
            _installSubtitlesPack = installSubtitlesPack;
            _collectorProvider = collectorProvider;
            _options = options;
            _environmentProvider = environmentProvider;
            _intermediateAnalyticsSender = intermediateAnalyticsSender;
            _applicationSettings = applicationSettings;
            _isBusiness = isBusiness;
        }

        public override bool NeedToShow()
        {
            // All three conditions must hold. With a maximum of 3, a count of 2 shows the page,
            // but a count of 3 hides it.
            return !_isBusiness
                   && !_licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid()
                   && _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
        }

        public override void Show()
        {
            _options.SubtitlesPackAlreadyShownTimes++;

            // The flag is per instance, so repeated Show calls send the event only once, while the
            // counter still grows on every call.
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _collectorProvider.GetInstance().Send(ApplicationEvents.NotificationSubtitlesSave);
            }
        }

        public override void UnShow()
        {
            // This undoes the increment from Show but leaves _hasBeenSent set.
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        protected override void Install()
        {
            // Statistics go out before the install callback runs and report the show count at that
            // moment.
            new StatisticsCollectorBuilder(_applicationSettings.UserID)
                .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider, _applicationSettings))
                .SetAdvertisingFields("SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes)
                .GetCollector()
                .SendMessage();

            _collectorProvider.GetInstance().Send(ApplicationEvents.NotificationSubtitlesOn);
            _installSubtitlesPack(SubtitlesPackPurchaseFormSource.Ads);
        }

        protected override void LearnMore()
        {
            Guid guid = Guid.NewGuid();

            // The same GUID is sent here and embedded in the URL query below, which ties the two
            // together.
            _intermediateAnalyticsSender.Send(guid);

            var uriBuilder = new UriBuilder(MiroVia.SubtitlesPackSiteUrl);

            string value = ObjectToBase64EncodedJsonSerializator.Serialize(new { GUID = guid.ToString() });

            // This sets the whole query string, replacing any query already present in the site
            // URL.
            uriBuilder.Query = HelperUri.CreateQuery("target", value);

            new UrlOpener().OpenUrl(uriBuilder.Uri);
        }
    }
}
