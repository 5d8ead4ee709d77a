/*
 * Carries what the conversion progress view needs as a single constructor-filled object. This
 * includes the pack factories, license managers, options, analytics collectors, the progress view
 * factory, a time estimator, a ratio updater, settings, a dialog shower, a payment parameter
 * builder and the country. Each argument is stored unchanged in the property for its role, with no
 * checks, so a null argument becomes a null property. Properties differ in who can write them.
 * Get-only ones are fixed once built, and private-set ones change only inside the class.
 * DialogShower, PaymentParametersBuilder, ConversionTimeEstimator and
 * AmplitudeAnalyticCollectorProvider can be replaced by any holder after construction.
 */
using System;
using Common;
using Common.Models;
using Common.Models.Packs;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Appearance;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using GAnalytics.Common;
using VideoConverter.Tools.LicenseManagers;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConversionRatio;

namespace VideoConverter.Tools
{
    public partial class ShowProgressArgs
    {
        public ShowProgressArgs(ProcessManagerBase progressManager, IPackFactory goldPackFactory, IPackFactory subtitlesPackFactory, 
            IPackFactory superSpeedPackFactory, IOptions options, ILicenseManagers licenseManagers, AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector, 
            bool isSuperSpeedPackEnabled, ProgressViewFactory viewFactory, Action updateProgressStateAction, ConversionTimeEstimator conversionTimeEstimator,
            IAnalyticsCollectorProvider amplitudeAnalyticCollectorProviderProvider, IConversionRatioUpdater conversionRatioUpdater, ISettings settings,
            IDravotoDialogShower dialogShower, IPaymentParametersBuilder paymentParametersBuilder, string country)
        {
            LicenseManagers = licenseManagers;
            Options = options;
            // The progressManager argument is stored as ProcessManagerBase, so readers must use
            // that name.
            ProcessManagerBase = progressManager;
            GoldPackFactory = goldPackFactory;
            SubtitlesPackFactory = subtitlesPackFactory;
            SuperSpeedPackFactory = superSpeedPackFactory;
            AdvertisingGAnalyticsCollector = advertisingGAnalyticsCollector;
            ViewFactory = viewFactory;
            IsSuperSpeedPackEnabled = isSuperSpeedPackEnabled;
            // The action is only stored here; this class never calls it.
            UpdateProgressStateAction = updateProgressStateAction;
            ConversionTimeEstimator = conversionTimeEstimator;
            // The parameter named with a doubled Provider is the single provider stored as
            // AmplitudeAnalyticCollectorProvider.
            AmplitudeAnalyticCollectorProvider = amplitudeAnalyticCollectorProviderProvider;
            ConversionRatioUpdater = conversionRatioUpdater;
            Settings = settings;
            DialogShower = dialogShower;
            PaymentParametersBuilder = paymentParametersBuilder;
            Country = country;
        }

        public IConversionRatioUpdater ConversionRatioUpdater { get; }
     
        public ISettings Settings { get; private set; }

        public IDravotoDialogShower DialogShower { get; set; }

        public IPaymentParametersBuilder PaymentParametersBuilder { get; set; }

        public ILicenseManagers LicenseManagers { get; }

        public ProgressViewFactory ViewFactory { get; }

        public bool IsSuperSpeedPackEnabled { get; }

        public System.Action UpdateProgressStateAction { get; }

        public IPackFactory GoldPackFactory { get; private set; }

        public IPackFactory SubtitlesPackFactory { get; private set; }

        public IPackFactory SuperSpeedPackFactory { get; private set; }

        public AdvertisingGAnalyticsCollector AdvertisingGAnalyticsCollector { get; private set; }

        public ConversionTimeEstimator ConversionTimeEstimator { get; set; }

        public IAnalyticsCollectorProvider AmplitudeAnalyticCollectorProvider { get; set; }

        public string Country { get; private set; }
    }
}
