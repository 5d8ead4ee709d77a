/*
 * Builds the Gold Pack banner shown on the conversion form and picks its image by the user's
 * language. The constructor hands the base class two factories for "Gold Pack
 * AdvertisingOnConversion" event hits, the business flag, the show runner, and an install action
 * that opens the Gold Pack selling wizard. ImagePath reads the culture from options each time it
 * is read.
 */
using System;
using Common.Advertising;
using Common.Tools.License;
using ConverterCommon.Models;
using GAnalytics;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using Monetization.Wizards;

namespace VideoConverter.ViewModels.Packs.Advertising
{
	public partial class GoldPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
	{
		/// <summary>
		/// The install lambda tags the wizard with GoldPackPurchaseFormSource.ConversionFormAd, so
		/// purchases from this banner are told apart from the page banner.
		/// </summary>
		public GoldPackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter, IAdvertisingProvider advertisingProvider, IDelayedGAnalyticsCollector<OnceSendParameter> collector, IOptions options, ILicenseManager goldPackLicenseManager, ISellingWizardsManager sellingWizardsManager, bool isBusiness, Action<Action> checkShowRunner) : base(advertisingShowCounter, advertisingProvider, collector, goldPackLicenseManager, 
			s => new EventHit("Gold Pack AdvertisingOnConversion", s), (s1, s2) => new EventHit("Gold Pack AdvertisingOnConversion", s1, s2), isBusiness, () => sellingWizardsManager.StartGoldPackSellingWizard(GoldPackPurchaseFormSource.ConversionFormAd), checkShowRunner)
		{
			_options = options;
		}

		public string ImagePath
		{
			get
			{
				// Only the two-letter language code counts, so "pt" uses the BR image and "ja" the
				// JP image, and any language not listed gets the English banner.
				switch (_options.CultureInfo.TwoLetterISOLanguageName)
				{
					case "en":
						return "/Resources/GoldPackBannerEN.png";
					case "it":
						return "/Resources/GoldPackBannerIT.png";
					case "es":
						return "/Resources/GoldPackBannerES.png";
					case "pt":
						return "/Resources/GoldPackBannerBR.png";
					case "fr":
						return "/Resources/GoldPackBannerFR.png";
					case "ja":
						return "/Resources/GoldPackBannerJP.png";
					case "ru":
						return "/Resources/GoldPackBannerRU.png";
					case "de":
						return "/Resources/GoldPackBannerDE.png";
					default:
						return "/Resources/GoldPackBannerEN.png";
				}
			}
		}
	}
}
