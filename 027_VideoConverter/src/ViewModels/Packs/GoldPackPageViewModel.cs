/*
 * Drives the Gold Pack banner page. NeedToShow decides whether the banner appears, and Show and
 * UnShow keep a show counter in options and a pending analytics hit in step with each other.
 * Install sends statistics and opens the purchase wizard, and LearnMore opens the product site
 * with an analytics key in the query. The _showParameter given to the delayed collector in the
 * constructor is the state these methods share: its ShouldSend flag is set by Show and UnShow and
 * frozen by Install.
 */
using System;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Events.FVC.MainWindowEvents;
using Common.Statistics;
using Monetization.Wizards;
using ConverterCommon.Models;
using GAnalytics;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using Common.Tools.License;
using Common;
using Common.Tools;
using Common.Tools.Web;
using System.Collections.Generic;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.ViewModels.Packs
{
	public partial class GoldPackPageViewModel : PackPageViewModelBase
	{
		public GoldPackPageViewModel(IDelayedGAnalyticsCollector<OnceSendParameter> delayedCollector, int maxShowTime, ILicenseManager goldPackLicenseManager, IAnalytics analytics, IAnalytics oneTimeAnalytics, IOptions options, IEnvironmentProvider environmentProvider, IWebPaymentAnalyticsSender intermediateAnalyticsSender,ISellingWizardsManager sellingWizardsManager, ApplicationSettings applicationSettings, bool isBusiness)
			: base(new List<string>{MiroVia.MsgFastVideoConversion}, MiroVia.MsgTextMoreCoolFeatures)
		{
			_goldPackLicenseManager = goldPackLicenseManager;
			_analytics = analytics;
			_oneTimeAnalytics = oneTimeAnalytics;
			// Any change to the Gold Pack license re-evaluates the advertising, so the banner can
			// disappear after a purchase.
			_goldPackLicenseManager.LicenseUpdated += (s, a) => OnUpdateAdvertising();
			_maxShowTime = maxShowTime;
			_showParameter = new OnceSendParameter(new EventHit("Sales Pipeline", "Gold Pack Advertising Show"));
			_options = options;
			_environmentProvider = environmentProvider;
			_intermediateAnalyticsSender = intermediateAnalyticsSender;
			_sellingWizardsManager = sellingWizardsManager;
			_applicationSettings = applicationSettings;
			_isBusiness = isBusiness;


			// The collector keeps the parameter, and later changes to ShouldSend decide whether
			// the "Gold Pack Advertising Show" hit goes out.
			delayedCollector.Add(_showParameter);
		}

		public override bool NeedToShow()
		{
			bool isLicensed = _goldPackLicenseManager.EnsureLicenseIsValid();
			// The license is checked on every call, and business builds never show the banner.
			// With maxShowTime 3, three earlier shows give 3 < 3, which is false.
			return !_isBusiness && !isLicensed && (_options.GoldPackAlreadyShownTimes < _maxShowTime);
		}

		public override void UnShow()
		{
			_showParameter.ShouldSend = false;
			// Undoes exactly what Show did: the pending show hit is cancelled and the counter goes
			// back down by one.
			_options.GoldPackAlreadyShownTimes--;
		}

		public override void Show()
		{
			_showParameter.ShouldSend = true;
			_options.GoldPackAlreadyShownTimes++;

			_oneTimeAnalytics.HandleEvent(new GoldPackBannerShowEvent());
		}

		protected override void Install()
		{
			_analytics.HandleEvent(new MainWindowEvents.Promotion(PromotionType.GoldPack));

			var sender = CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider, _applicationSettings);
			// The statistics message carries the current show count, so it reports how many shows
			// came before the install click.
			StatisticsCollectorBuilder statisticsCollectorBuilder = new StatisticsCollectorBuilder(_applicationSettings.UserID);
			var collector = statisticsCollectorBuilder
				.WithStatisticsSender(sender)
				.SetAdvertisingFields("GoldPack", _options.GoldPackAlreadyShownTimes).GetCollector();
			collector.SendMessage();

			_analytics.HandleEvent(new GoldPackBannerInstallClickedEvent());

			// The show parameter is frozen before the wizard opens, and the wizard is tagged with
			// the GoldPackBanner source.
			_showParameter.Freeze();
			_sellingWizardsManager.StartGoldPackSellingWizard(GoldPackPurchaseFormSource.GoldPackBanner);
		}

		protected override void LearnMore()
		{
			// The same new key goes to the intermediate analytics sender and, serialized into an
			// object with a WebPaymentSendAnalyticsKey field, into the "target" query parameter.
			var key = Guid.NewGuid();
			_intermediateAnalyticsSender.Send(key);
			string targetOneTime = ObjectToBase64EncodedJsonSerializator.Serialize(new { WebPaymentSendAnalyticsKey = key.ToString() });

			var uriBuilder = new UriBuilder(new Uri(MiroVia.GoldPackSiteUrl));
			// Setting Query replaces any query already on GoldPackSiteUrl with just the target
			// parameter.
			uriBuilder.Query = HelperUri.CreateQuery("target", targetOneTime);
			new UrlOpener().OpenUrl(uriBuilder.Uri);
		}
	}
}
