/*
 * Drives the Super Sale banner page, which is only offered to users who already own one of the
 * smaller packs. NeedToShow combines the show limit, the MegaPack install state and four license
 * checks. Show and UnShow toggle a delayed application event and move a counter in options up or
 * down in step. Install sends statistics and opens a one-click checkout wizard, and Learn More is
 * hidden and does nothing.
 */
using System.Collections.Generic;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Events.FVC.MainWindowEvents;
using Common;
using Common.Statistics;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using Monetization.Packs;
using Monetization.Services;
using Monetization.Wizards;
using VideoConverter.Services;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.Packs
{
	public partial class SuperSalePageViewModel : PackPageViewModelBase
	{
		public SuperSalePageViewModel(IDelayedGAnalyticsCollectorWithMapping delayedCollector, int maxShowTime, ILicenseManagers licenseManagers, IAnalytics analytics, IOptions options, IEnvironmentProvider environmentProvider, IPackRegistry packRegistry, ISellingWizardsManager sellingWizardsManager, ISuperSaleOneClickToPurchaseTextProvider textProvider, ApplicationSettings applicationSettings)
			: base(new List<string>{MiroVia.SuperSaleBannerText}, MiroVia.SuperSaleBannerDescription)
		{
			_maxShowTime = maxShowTime;
			_goldPackLicenseChecker = licenseManagers.GoldPackLicenseManager;
			_superSalePackLicenseChecker = licenseManagers.SuperSalePackLicenseManager;
			_removeBrandingLicenseChecker = licenseManagers.RemoveBrandingLicenseManager;
			_subtitlePackLicenseChecker = licenseManagers.SubtitlePackLicenseManager;
			_analytics = analytics;
			_options = options;
			_environmentProvider = environmentProvider;
			_packRegistry = packRegistry;
			_sellingWizardsManager = sellingWizardsManager;
			_applicationSettings = applicationSettings;
			// Learn More is hidden because this banner has no Learn More action.
			LearnMoreVisible = false;
			TextProvider = textProvider;
			// The show event starts out not to send, and Show or UnShow later switch NeedToSend.
			_eventRecord = new DelayedApplicationEventRecord(ApplicationEvents.FVC_SuperSaleBanner_ShowToUser, false);
			delayedCollector.Add(_eventRecord);
			// License changes for remove branding, Super Sale and subtitles re-run the advertising
			// update.
			_removeBrandingLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
			_superSalePackLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
			_subtitlePackLicenseChecker.LicenseUpdated += (s, a) => OnUpdateAdvertising();
		}

		public override bool NeedToShow()
		{
			// All four conditions must hold. For example, with 1 of 2 shows used, no MegaPack, no
			// Super Sale license and a valid Gold Pack license the result is true. With the same
			// state and none of the Gold, remove branding or subtitle licenses valid, it is false.
			return _options.SuperSaleAlreadyShownTimes < _maxShowTime
				&& !IsMegaPackActivated()
				&& !_superSalePackLicenseChecker.EnsureLicenseIsValid()
				&& (_goldPackLicenseChecker.EnsureLicenseIsValid()
				|| _removeBrandingLicenseChecker.EnsureLicenseIsValid()
				|| _subtitlePackLicenseChecker.EnsureLicenseIsValid());
		}

		public override void UnShow()
		{
			// Reverses Show: the pending show event is cancelled and the counter is decremented.
			_eventRecord.NeedToSend = false;
			_options.SuperSaleAlreadyShownTimes--;
		}

		public override void Show()
		{
			_eventRecord.NeedToSend = true;
			_options.SuperSaleAlreadyShownTimes++;
		}

		protected override void Install()
		{
			_analytics.HandleEvent(new MainWindowEvents.Promotion(PromotionType.SuperSalePack));

			var sender = CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider, _applicationSettings);
			StatisticsCollectorBuilder statisticsCollectorBuilder = new StatisticsCollectorBuilder(_applicationSettings.UserID);
			var collector = statisticsCollectorBuilder
				.WithStatisticsSender(sender)
				.SetAdvertisingFields("SuperSalePack", _options.SuperSaleAlreadyShownTimes).GetCollector();
			collector.SendMessage();
			// Unlike the Gold Pack page, this page sends no extra install event and opens the
			// one-click checkout wizard directly.
			_sellingWizardsManager.StartSuperSalePackOneClickToCheckoutSellingWizard();
		}

		protected override void LearnMore()
		{
		}

		private bool IsMegaPackActivated()
		{
			// Returns the installed state of the registry's MegaPack, so an installed MegaPack
			// suppresses this banner.
			MegaPack megaPack = _packRegistry.GetPack<MegaPack>();
			return megaPack.IsInstalled;
		}
	}
}
