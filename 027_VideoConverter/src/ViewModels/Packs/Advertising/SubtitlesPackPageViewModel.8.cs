/*
 * Decides whether to show an advertising banner for a subtitles pack and handles the user's
 * response to it. NeedToShow shows the banner only for non-business use, while the pack license
 * check fails and the show count in the options is under a cap. Show and UnShow raise and lower
 * that count. Install reports to two statistics channels before starting the pack install.
 */
using System.Collections.Generic;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using Dravoto.Themes;
using VideoConverter.Model.Page;
using GAnalytics.Common;
using GAnalytics.Parameters.Events;
using VideoConverter.Services.Tools.Advertising;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class SubtitlesPackPageViewModel : PackPageViewModelBase
    {
        public SubtitlesPackPageViewModel(int maxShowCountForPacks, IPackFactory subtitlesPackFactory,
            ILicenseChecker subtitlesPackLicenseChecker, IAnalyticsCollectorProvider collectorProvider,
            IOptions options, ILicenseCheckers licenseCheckers, bool isBusiness)
            : base(new List<string>
            {
                    MiroVia.MsgTextEditSubtitlesEasyWay,
                    MiroVia.MsgTextEditSubtitlesSizeAndFont
            }, MiroVia.MsgTextMoreCoolFeatures)
        {
            // Re-evaluates the advertising whenever the pack license changes.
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
            // Example: with a cap of 3 and a count of 2, a non-business user without a valid
            // license sees the banner; after one Show the count is 3 and this returns false.
            return !_isBusiness &&
                   (!_licenseCheckers.SubtitlePackLicenseChecker.EnsureLicenseIsValid() &&
                    _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes);
        }

        public override void Show()
        {
            _options.SubtitlesPackAlreadyShownTimes++;

            // The show_banner event is sent only once per instance, although the count rises on
            // every call.
            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _collectorProvider.GetInstance().Send(new EventHit("Subtitles Pack", "show_banner"));
            }
        }

        public override void UnShow()
        {
            // Undoes one Show's count; the event flag stays set, so a later Show sends no second
            // event.
            _options.SubtitlesPackAlreadyShownTimes--;
        }

        protected override void Install()
        {
            // The advertising message carries the show count at the moment of the click.
            new StatisticsCollectorBuilder()
                .WithStatisticsSender(StatisticsSenders.Instance.Advertising)
                .SetAdvertisingFields("SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes)
                .GetCollector()
                .SendMessage();

            _collectorProvider.GetInstance().Send(new EventHit("Subtitles Pack", "clicked_install"));
            // The selector ignores its argument and always returns the same string.
            _subtitlesPack.Install(s => "2_prices_install", null);
        }

        protected override void LearnMore()
        {
            _subtitlesPack.LearnMore();
        }
    }
}
