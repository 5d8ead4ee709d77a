/*
 * Builds the gold pack's on-conversion advertising view model. The constructor resolves the show
 * counter and an advertising provider from options once. CreateViewModel then returns a new
 * AdvertisingOnConversionViewModel on each call. It hands over those two, plus the delayed
 * collector, the gold pack license manager, two event-hit builders, the business flag, an install
 * action and a task runner.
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
	public class GoldPackAdvertisingOnConversionViewModelFactory : IAdvertisingOnConversionViewModelFactory
	{
		private readonly IAdvertisingShowCounter _advertisingShowCounter;
		private readonly IAdvertisingProvider _advertisingProvider;
		private readonly IDelayedGAnalyticsCollector<OnceSendParameter> _collector;
		private readonly IPackFactory _goldPackFactory;
		private readonly object _owner;
		private readonly ILicenseManager _goldPackLicenseManager;
		private readonly bool _isBusiness;

		public GoldPackAdvertisingOnConversionViewModelFactory(
			IOptions options, 
			IRequester requester, 
			string country, 
			IDelayedGAnalyticsCollector<OnceSendParameter> collector, 
			IPackFactory goldPackFactory,
			object owner,
			ILicenseManager goldPackLicenseManager,
			bool isBusiness)
		{
			_advertisingShowCounter = options.GoldPackOnConversionWindowShowCounter;
			_collector = collector;
			_goldPackFactory = goldPackFactory;
			_owner = owner;
			_goldPackLicenseManager = goldPackLicenseManager;
			_isBusiness = isBusiness;
			// The provider is given the same options counter property as _advertisingShowCounter,
			// along with the version provider, requester and country. Every view model this
			// factory creates reuses it.
			_advertisingProvider = new SomePackAdvertisingProvider(options.GoldPackOnConversionWindowVersionProvider, requester, options.GoldPackOnConversionWindowShowCounter, country);
		}

		[SuppressMessage("ReSharper", "AccessToDisposedClosure")]
		public AdvertisingOnConversionViewModel CreateViewModel()
		{
			// The install action creates a new pack each time it runs and reports install failures
			// through a new UrlOpener. It tags the install with "; From conversion". The last
			// delegate starts each method it is given on a new Task without waiting.
			return new AdvertisingOnConversionViewModel(
				_advertisingShowCounter,
				_advertisingProvider,
				_collector,
				_goldPackLicenseManager,
				s =>
				{
					// Both builders use the category "Gold Pack AdvertisingOnConversion"; the
					// interpolation only joins two literals with a space.
					string eventCategory = $"{"Gold Pack"} {"AdvertisingOnConversion"}";
					EventHit eventHit = new EventHit(eventCategory, s);

					return (IParameter) eventHit;
				},
				(s1, s2) =>
				{
					string eventCategory = $"{"Gold Pack"} {"AdvertisingOnConversion"}";
					EventHit eventHit = new EventHit(eventCategory, s1, s2);

					return (IParameter)eventHit;
				},
				_isBusiness,
				() => _goldPackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(new UrlOpener()).Install("; From conversion", _owner),
				method => new Task(method).Start());
		}
	}
}
