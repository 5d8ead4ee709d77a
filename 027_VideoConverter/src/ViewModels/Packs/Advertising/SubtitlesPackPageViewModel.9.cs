/*
 * Runs an advertising page for a subtitles pack: it decides whether to show the page, counts
 * displays, reports analytics and starts the pack's install or learn-more action. The constructor
 * creates the pack and re-runs advertising updates whenever the subtitles license changes. Show
 * and UnShow move a stored display counter that NeedToShow compares with the maximum.
 */
using System.Collections.Generic;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using GAnalytics;
using GAnalytics.Parameters.Events;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public partial class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        public SubtitlesPackPageViewModel(int maxShowCountForPacks, IPackFactory subtitlesPackFactory, ILicenseChecker subtitlesPackLicenseChecker,
                                        IAnalyticsCollectorProvider collectorProvider, IOptions options, ILicenseCheckers licenseCheckers, bool isBusiness)
                : base(new List<string> { MiroVia.MsgTextEditSubtitlesEasyWay,
                                          MiroVia.MsgTextEditSubtitlesSizeAndFont }, MiroVia.MsgTextMoreCoolFeatures)
        {
            // Every license update from this checker calls OnUpdateAdvertising.
            subtitlesPackLicenseChecker.LicenseUpdated += (s, e) => OnUpdateAdvertising();
            _maxShowTimes = maxShowCountForPacks;
            _collectorProvider = collectorProvider;
            _options = options;
            _licenseCheckers = licenseCheckers;
            _isBusiness = isBusiness;
            _subtitlesPack = subtitlesPackFactory.CreatePack();
        }

        public override bool NeedToShow()
        {
            // Example: with a maximum of 3, a count of 3 hides the page; business mode or a valid
            // subtitles license hides it regardless of the count.
            return !_isBusiness && !_licenseCheckers.SubtitlePackLicenseChecker.IsLicenseValid() &&
                   _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
        }

        public override void Show()
        {
            _options.SubtitlesPackAlreadyShownTimes++;
            // The counter grows on every Show, but this flag limits the show_banner event to once
            // per view model instance.
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _collectorProvider.GetInstance().Send(new EventHit("Subtitles Pack", "show_banner"));
            }
        }

        public override void UnShow()
        {
            // Undoes one Show, so Show followed by UnShow leaves the counter unchanged; nothing
            // stops it going below zero.
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        protected override void Install()
        {
            new StatisticsCollectorBuilder()
                .WithStatisticsSender(StatisticsSenders.Instance.Advertising)
                .SetAdvertisingFields("SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes)
                .GetCollector()
                .SendMessage();
            _collectorProvider.GetInstance().Send(new EventHit("Subtitles Pack", "clicked_install"));
            // The lambda returns "2_prices_install" whatever it is given.
            _subtitlesPack.Install(s => "2_prices_install", null);
        }

        protected override void LearnMore()
        {
            _subtitlesPack.LearnMore();
        }
    }
}
