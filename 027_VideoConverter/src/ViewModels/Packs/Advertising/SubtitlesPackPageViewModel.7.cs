/*
 * Drives an advertising page for the subtitles pack. It decides whether the page may appear, keeps
 * a count of appearances in the options, reports analytics, and passes install and learn-more
 * actions to a pack created once in the constructor. Show raises that count and UnShow lowers it,
 * so the two are expected to come in pairs. The show_banner event is sent only once per instance,
 * while the count changes on every call.
 */
using System.Collections.Generic;
using Common.Models;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Tools;
using GAnalytics.Common;
using ConverterCommon.Models;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        private readonly IAnalyticsCollectorProvider _collectorProvider;
        private readonly IOptions _options;
        private readonly ILicenseCheckers _licenseCheckers;

        public SubtitlesPackPageViewModel(int maxShowCountForPacks, IPackFactory subtitlesPackFactory, ILicenseChecker subtitlesPackLicenseChecker, IAnalyticsCollectorProvider collectorProvider, IOptions options, ILicenseCheckers licenseCheckers, IEnvironmentProvider environmentProvider, bool isBusiness)
            : base(
                new List<string>
                    {
                        Localization.Language.MsgTextEditSubtitlesEasyWay,
                        Localization.Language.MsgTextEditSubtitlesSizeAndFont
                    }, 
                Localization.Language.MsgTextMoreCoolFeatures)
        {
            // Any license change on the subtitles checker reruns OnUpdateAdvertising.
            subtitlesPackLicenseChecker.LicenseUpdated += (s, e) => OnUpdateAdvertising();
            _maxShowTimes = maxShowCountForPacks;
            _collectorProvider = collectorProvider;
            _options = options;
            _licenseCheckers = licenseCheckers;
            _environmentProvider = environmentProvider;
            _isBusiness = isBusiness;
            _subtitlesPack = subtitlesPackFactory.CreatePack();
        }

        public override bool NeedToShow()
        {
            // The page shows only outside business mode, without a valid subtitles license, and
            // below the show limit. For example, with a limit of 3 and a count of 2 it returns
            // true; after one more Show the count is 3 and it returns false.
            return !_isBusiness && !_licenseCheckers.SubtitlePackLicenseChecker.EnsureLicenseIsValid() && _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
        }

        public override void Show()
        {
            _options.SubtitlesPackAlreadyShownTimes++;
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _collectorProvider.GetInstance().Send(new GAnalytics.Parameters.Events.EventHit("Subtitles Pack", "show_banner"));    
            }
        }

        public override void UnShow()
        {
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        protected override void Install()
        {
            // The advertising statistics carry the shown count at the moment of the click, sent
            // before the install starts.
            new StatisticsCollectorBuilder().
                WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider)).
                SetAdvertisingFields("SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes).
                GetCollector().
                SendMessage();

            _collectorProvider.GetInstance().Send(new GAnalytics.Parameters.Events.EventHit("Subtitles Pack", "clicked_install"));
            // The selector ignores its argument and always yields "2_prices_install".
            _subtitlesPack.Install(_ => "2_prices_install", null);
        }

        protected override void LearnMore()
        {
            _subtitlesPack.LearnMore();
        }
    }
}
