/*
 * Builds the gold pack banner shown on the conversion screen and picks a localized image for it.
 * The base class receives two analytics event factories, a purchase action and a runner for show
 * checks. Both factories label their hits with the category "Gold Pack AdvertisingOnConversion";
 * one takes a single string and the other takes two. The purchase action starts a gold pack
 * selling wizard and, when the wizard raises Completed, broadcasts a mediator message that asks
 * for the gold pack page.
 */
using System;
using Common.Advertising;
using Common.Tools.License;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using Monetization.Wizards;
using ConverterCommon.Models;
using ConverterCommon.Tools.Mediator;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class GoldPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
    {
        private readonly IOptions _options;

        /// <summary>
        /// string.Format joins its two literals with a space, so each hit built here gets the same
        /// category, "Gold Pack AdvertisingOnConversion", whatever strings the base passes in.
        /// </summary>
        public GoldPackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter, IAdvertisingProvider advertisingProvider, IDelayedGAnalyticsCollector<OnceSendParameter> collector, IGoldPackSellingWizardFactory goldPackSellingWizardFactory, IOptions options, ILicenseManager goldPackLicenseManager, bool isBusiness, Action<Action> checkShowRunner)
            : base(advertisingShowCounter, advertisingProvider, collector, goldPackLicenseManager, str => new EventHit(string.Format("{0} {1}", "Gold Pack", "AdvertisingOnConversion"), str), (s1, s2) => new EventHit(string.Format("{0} {1}", "Gold Pack", "AdvertisingOnConversion"), s1, s2), isBusiness,() =>
                {
                    // The wizard is tagged with the conversion-banner form source, which tells
                    // this purchase path apart from the one started on the installation-screen
                    // page.
                    IGoldPackSellingWizard wizard = goldPackSellingWizardFactory.CreateInstance(GoldPackPurchaseFormSource.GoldPackAdvertisingOnConversionBanner);
                    wizard.Start();
                    // The gold pack page is requested only when the wizard raises Completed, not
                    // when Start returns.
                    wizard.Completed += () =>
                    {
                        Mediator.Instance.NotifyColleagues(ViewModelMessage.ShowGoldPackPage, null);
                    };
                }, checkShowRunner)
        {            
            // The options are kept only so that ImagePath can read the current culture.
            _options = options;
        }

        public string ImagePath
        {
            get
            {
                // Uses the two-letter ISO code of the configured culture. Portuguese maps to the
                // BR image and Japanese to the JP image. Any language not listed, for example
                // "zh", falls back to the English banner, the same file as the "en" case.
                switch (_options.CultureInfo.TwoLetterISOLanguageName)
                {
                    case "en":
                        {
                            return "/Resources/GoldPackBannerEN.png";
                        }
                    case "it":
                        {
                            return "/Resources/GoldPackBannerIT.png";
                        }
                    case "es":
                        {
                            return "/Resources/GoldPackBannerES.png";
                        }
                    case "pt":
                        {
                            return "/Resources/GoldPackBannerBR.png";
                        }
                    case "fr":
                        {
                            return "/Resources/GoldPackBannerFR.png";
                        }
                    case "ja":
                        {
                            return "/Resources/GoldPackBannerJP.png";
                        }
                    case "ru":
                        {
                            return "/Resources/GoldPackBannerRU.png";
                        }
                    case "de":
                        {
                            return "/Resources/GoldPackBannerDE.png";
                        }
                    default:
                        {
                            return "/Resources/GoldPackBannerEN.png";
                        }
                }
            }
        }
    }
}
