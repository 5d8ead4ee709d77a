/*
 * Drives an advertising page that promotes a subtitles pack. It decides whether the page may
 * appear, counts each appearance in the options, and reports displays and installs to analytics.
 * The constructor subscribes to license updates, so the advertising refreshes when the subtitles
 * license changes. Install sends statistics and then starts the pack installation. LearnMore opens
 * the pack site tagged with a fresh identifier that is also reported separately.
 */
namespace VideoConverter.ViewModels.Packs.Advertising
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Common;
    using Common.Models.Packs;
    using Common.Statistics;
    using Common.Tools;
    using Common.Tools.License;
    using Common.Tools.Monetization;
    using Common.Tools.Web;

    using ConverterCommon.Models;


    using GAnalytics.Common;

    using VideoConverter.Tools.LicenseManagers;

    public partial class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        #region Constructors and Destructors

        public SubtitlesPackPageViewModel(
            int maxShowCountForPacks,
            IPackFactory subtitlesPackFactory,
            IAnalyticsCollectorProvider collectorProvider,
            IOptions options,
            ILicenseManagers licenseManagers,
            IEnvironmentProvider environmentProvider,
            IWebPaymentAnalyticsSender intermediateAnalyticsSender,
            ApplicationSettings applicationSettings,
            bool isBusiness)
            : base(
                new List<string>
                    {
                        MiroVia.MsgTextEditSubtitlesEasyWay, 
                        MiroVia.MsgTextEditSubtitlesSizeAndFont
                    }, 
                MiroVia.MsgTextMoreCoolFeatures)
        {
            this._licenseManagers = licenseManagers;
            // The lambda captures this, so the view model stays reachable for as long as the
            // license manager holds the handler.
            this._licenseManagers.SubtitlePackLicenseManager.LicenseUpdated += (s, e) => this.OnUpdateAdvertising();
            this._maxShowTimes = maxShowCountForPacks;
            this._collectorProvider = collectorProvider;
            this._options = options;
            this._environmentProvider = environmentProvider;
            this._intermediateAnalyticsSender = intermediateAnalyticsSender;
            this._applicationSettings = applicationSettings;
            this._isBusiness = isBusiness;
            // The pack is created once here and reused by Install and LearnMore. Failed installs
            // are handed to a URL opener.
            this._subtitlesPackFactory = subtitlesPackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(new UrlOpener());
        }

        #endregion

        #region Public Methods and Operators

        public override bool NeedToShow()
        {
            // Shown only to non-business users without a valid subtitles license, and only while
            // the shown count is below the cap. For example, with a cap of 3 and a count of 3 the
            // page is hidden.
            return this._isBusiness == false && this._licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid() == false
                   && this._options.SubtitlesPackAlreadyShownTimes < this._maxShowTimes;
        }

        public override void Show()
        {
            // This count lives in the options and is the same value NeedToShow compares against
            // the cap.
            this._options.SubtitlesPackAlreadyShownTimes++;
            // The flag is per instance, so the first-display event is sent at most once per view
            // model.
            if (this._hasBeenSent == false)
            {
                this._hasBeenSent = true;
                this._collectorProvider.GetInstance().Send(ApplicationEvents.SubtitlesPack_First_Displayed_On_Splash);
            }
        }

        public override void UnShow()
        {
            // Reverses the increment from Show, so a withdrawn display does not count against the
            // cap.
            this._options.SubtitlesPackAlreadyShownTimes--;
        }

        #endregion

        #region Methods

        protected override void Install()
        {
            // Reports the current shown count with the advertising statistics before the analytics
            // event and the installation.
            new StatisticsCollectorBuilder(this._applicationSettings.UserID).WithStatisticsSender(
                CommonStatisticsSenders.Instance.GetAdvertising(this._environmentProvider, this._applicationSettings)).SetAdvertisingFields(
                        "SubtitlesPack", 
                        this._options.SubtitlesPackAlreadyShownTimes).GetCollector().SendMessage();

            this._collectorProvider.GetInstance().Send(ApplicationEvents.SubtitlesPack_First_Installed_On_Splash);
            this._subtitlesPackFactory.Install("2_prices_install", null);
        }

        protected override void LearnMore()
        {
            var guid = Guid.NewGuid();
            // The same guid is sent here and embedded in the URL, so the two records can be
            // matched.
            this._intermediateAnalyticsSender.Send(guid);
            var builder = new UriBuilder(this._subtitlesPackFactory.PackSiteUri);
            // The guid is wrapped as JSON under ClientGuid and Base64-encoded, then used as the
            // target query parameter.
            var clientGuid = ObjectToBase64EncodedJsonSerializator.Serialize(new { ClientGuid = guid.ToString() });
            builder.Query = HelperUri.CreateQuery("target", clientGuid);
            new UrlOpener().OpenUrl(builder.Uri);
        }

        #endregion
    }
}
