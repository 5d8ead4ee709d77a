/*
 * Builds the subtitles pack's on-conversion advertising view model. The constructor resolves a
 * show counter and an advertising provider from options once. CreateViewModel then returns a new
 * AdvertisingOnConversionViewModel on each call. It hands over those two, plus the delayed
 * collector, the subtitles pack license manager, two event-hit builders, the business flag, an
 * install action and a task runner.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Common;
using Common.Advertising;
using Common.Models.Packs;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.Monetization;
using Common.Tools.Web;
using ConverterCommon.Models;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoConverter.ViewModels.Packs.Advertising
{
	public class SubtitlesPackAdvertisingOnConversionViewModelFactory : IAdvertisingOnConversionViewModelFactory
	{
		private readonly IAdvertisingShowCounter _advertisingShowCounter;
		private readonly IAdvertisingProvider _advertisingProvider;
		private readonly IDelayedGAnalyticsCollector<OnceSendParameter> _collector;
		private readonly IPackFactory _subtitlesPackFactory;
		private readonly object _owner;
		private readonly ILicenseManager _subtitlesPackLicenseManager;
		private readonly bool _isBusiness;

		public SubtitlesPackAdvertisingOnConversionViewModelFactory(
			IOptions options, 
			IRequester requester, 
			string country, 
			IDelayedGAnalyticsCollector<OnceSendParameter> collector, 
			IPackFactory subtitlesPackFactory,
			object owner,
			ILicenseManager subtitlesPackLicenseManager,
			bool isBusiness)
		{
			_advertisingShowCounter = options.GoldPackOnConversionWindowShowCounter;
			_collector = collector;
			_subtitlesPackFactory = subtitlesPackFactory;
			_owner = owner;
			_subtitlesPackLicenseManager = subtitlesPackLicenseManager;
			_isBusiness = isBusiness;
			// The provider is built once with the version provider, requester, counter and
			// country, and every view model this factory creates shares it.
			_advertisingProvider = new SomePackAdvertisingProvider(options.GoldPackOnConversionWindowVersionProvider, requester, options.GoldPackOnConversionWindowShowCounter, country);
		}

		[SuppressMessage("ReSharper", "AccessToDisposedClosure")]
		public AdvertisingOnConversionViewModel CreateViewModel()
		{
			// The install action creates a new subtitles pack each time it runs and reports
			// install failures through a new UrlOpener. It tags the install with
			// "2_prices_conversion". The last delegate starts each method it is given on a new
			// Task without waiting for it.
			return new AdvertisingOnConversionViewModel(
				_advertisingShowCounter,
				_advertisingProvider,
				_collector,
				_subtitlesPackLicenseManager,
				s =>
				{
					// Both builders use the category "Subtitles Pack AdvertisingOnConversion"; the
					// interpolation only joins two literals with a space.
					string eventCategory = $"{"Subtitles Pack"} {"AdvertisingOnConversion"}";
					EventHit eventHit = new EventHit(eventCategory, s);

					return (IParameter)eventHit;
				},
				(s1, s2) =>
				{
					string eventCategory = $"{"Subtitles Pack"} {"AdvertisingOnConversion"}";
					EventHit eventHit = new EventHit(eventCategory, s1, s2);

					return (IParameter)eventHit;
				},
				_isBusiness,
				() => _subtitlesPackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(new UrlOpener()).Install("2_prices_conversion", _owner), 
				method => new Task(method).Start());
		}
	}
}
