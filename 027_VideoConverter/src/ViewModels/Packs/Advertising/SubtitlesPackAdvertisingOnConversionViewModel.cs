using System;
using Common.Advertising;
using Common.Services;
using Common.Tools.License;
using ConverterCommon.Models.ConvertSettings;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using Monetization.Payments;
using Monetization.Wizards;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    /// <summary>
    /// The Subtitles Pack's banner on the conversion window, as the Gold Pack's.
    /// </summary>
    public class SubtitlesPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
    {
        public SubtitlesPackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter,
            IAdvertisingProvider advertisingProvider,
            IDelayedGAnalyticsCollector<OnceSendParameter> collector,
            ILicenseManager subtitlesPackLicenseManager,
            ISellingWizardsManager sellingWizardsManager,
            bool isBusiness,
            Action<Action> checkShowRunner, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(advertisingShowCounter,
                advertisingProvider,
                collector,
                subtitlesPackLicenseManager,
                s => new EventHit("Subtitles Pack AdvertisingOnConversion", s),
                (s1, s2) => new EventHit("Subtitles Pack AdvertisingOnConversion", s1, s2),
                isBusiness,
                () => sellingWizardsManager.StartMegaPackEverywhereSellingWizard(SettingsBase.CurrentFormat.Equals("DVD") ? MegaPackPurchaseFormSource.DvdConverterButton : MegaPackPurchaseFormSource.DVDMenuButton),
                checkShowRunner, fileCountSurveyDetector)
        {
        }
    }
}
