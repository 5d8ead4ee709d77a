/*
 * Runs an advertising page for a subtitles pack. NeedToShow offers it only to non-business users
 * without a valid subtitle-pack license, and only while the persisted show count in options is
 * below the configured maximum. Show and UnShow move that count, and the first Show on an instance
 * sends a viewed event. Install reports statistics and then starts the pack install. LearnMore
 * opens the pack site tagged with a fresh id.
 */
using System;
using System.Collections.Generic;
using Common.Models;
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
		public SubtitlesPackPageViewModel( int maxShowCountForPacks,
			IPackFactory subtitlesPackFactory,
			ILicenseChecker subtitlesPackLicenseChecker,
			IAnalyticsCollectorProvider collectorProvider,
			IOptions options,
			ILicenseCheckers licenseCheckers,
			IEnvironmentProvider environmentProvider,
			IWebPaymentAnalyticsSender intermediateAnalyticsSender,
			bool isBusiness)
			:
			base( new List<string>
				{
					MiroVia.MsgTextEditSubtitlesEasyWay,
					MiroVia.MsgTextEditSubtitlesSizeAndFont
				},
				MiroVia.MsgTextMoreCoolFeatures )
		{
			// The lambda captures this, so the license checker keeps this view model reachable
			// while subscribed.
			subtitlesPackLicenseChecker.LicenseUpdated += ( s, e ) => OnUpdateAdvertising();

			_maxShowTimes = maxShowCountForPacks;
			_collectorProvider = collectorProvider;
			_options = options;
			_licenseCheckers = licenseCheckers;
			_environmentProvider = environmentProvider;
			_intermediateAnalyticsSender = intermediateAnalyticsSender;
			_isBusiness = isBusiness;
			// The field holds the created pack, not the factory it came from.
			_subtitlesPackFactory = subtitlesPackFactory.CreatePack().WithInstallFailedUrlOpenerHandler( new UrlOpener() );
		}

		public override bool NeedToShow()
		{
			// With a maximum of 3 and a count of 2, this returns true; after one more Show the
			// count is 3 and it returns false.
			return
				!_isBusiness
				&& !_licenseCheckers.SubtitlePackLicenseChecker.EnsureLicenseIsValid()
				&& _options.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
		}

		public override void Show()
		{
			_options.SubtitlesPackAlreadyShownTimes++;

			if( !_hasBeenSent )
			{
				_hasBeenSent = true;
				_collectorProvider.GetInstance().Send( ApplicationEvents.SubtitlesPackAdsWasViewed );
			}
		}

		public override void UnShow()
		{
			// Undoes Show's increment but not its one-time analytics event.
			_options.SubtitlesPackAlreadyShownTimes--;
		}

		protected override void Install()
		{
			new StatisticsCollectorBuilder()
				.WithStatisticsSender( CommonStatisticsSenders.Instance.GetAdvertising( _environmentProvider ) )
				.SetAdvertisingFields( "SubtitlesPack", _options.SubtitlesPackAlreadyShownTimes )
				.GetCollector()
				.SendMessage();

			_collectorProvider.GetInstance().Send( ApplicationEvents.SubtitlesPackWindow_GoToInstallUrl );

			_subtitlesPackFactory.Install( s => "2_prices_install", null );
		}


		protected override void LearnMore()
		{
			// The same id goes to the intermediate analytics sender and into the site query, which
			// links the two records.
			var uuid = Guid.NewGuid();

			_intermediateAnalyticsSender.Send( uuid );

			var uriBuilder = new UriBuilder( _subtitlesPackFactory.PackSiteUri );

			string jsonStringBase64Urlencoded = ObjectToBase64EncodedJsonSerializator.Serialize( new
			{
				uid = uuid.ToString()
			} );

			// Replaces any query already present in PackSiteUri.
			uriBuilder.Query = HelperUri.CreateQuery( "target", jsonStringBase64Urlencoded );

			new UrlOpener().OpenUrl( uriBuilder.Uri );
		}
	}
}
