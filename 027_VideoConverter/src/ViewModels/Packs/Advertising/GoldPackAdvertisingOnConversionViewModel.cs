/*
 * Builds the Gold Pack variant of the on-conversion advertisement view model. It hands the shared
 * base the Gold Pack license manager, analytics event factories and a purchase action, and adds a
 * localized banner image path. Both event factories tag every hit with one fixed category. When
 * invoked, the purchase action starts the mega pack selling wizard, choosing its source from the
 * current output format.
 */
using System;
using Common.Advertising;
using GAnalytics;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using Common.Services;
using Common.Tools.License;
using Monetization;
using Monetization.Payments;
using Monetization.Wizards;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class GoldPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
    {
        /// <summary>
        /// Picks the banner by the two-letter language of the configured culture. Portuguese uses
        /// the BR image and Japanese the JP image, while any unlisted language falls back to the
        /// English banner.
        /// </summary>
        public string ImagePath
        {
            get
            {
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
                }
                return "/Resources/GoldPackBannerEN.png";
            }
        }

        /// <summary>
        /// The purchase lambda reads SettingsBase.CurrentFormat each time it runs, so "DVD" gives
        /// the DVD-converter button source and any other format the DVD-menu button source.
        /// </summary>
        public GoldPackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter,
            IAdvertisingProvider advertisingProvider,
            IDelayedGAnalyticsCollector<OnceSendParameter> collector,
            IOptions options,
            ILicenseManager goldPackLicenseManager,
            ISellingWizardsManager sellingWizardsManager,
            bool isBusiness,
            Action<Action> checkShowRunner, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(advertisingShowCounter,
                advertisingProvider,
                collector,
                goldPackLicenseManager,
                s => new EventHit("Gold Pack AdvertisingOnConversion", s),
                (s1, s2) => new EventHit("Gold Pack AdvertisingOnConversion", s1, s2),
                isBusiness,
                () => sellingWizardsManager.StartMegaPackEverywhereSellingWizard(SettingsBase.CurrentFormat.Equals("DVD") ? MegaPackPurchaseFormSource.DvdConverterButton : MegaPackPurchaseFormSource.DVDMenuButton),
                checkShowRunner, fileCountSurveyDetector)
        {
            _options = options;
        }

        private readonly IOptions _options;
    }
}
