using System;
using Analytics;
using Common.Advertising.GAnalytics;
using Common.Advertising.Pages.ViewModel;
using Common.DravotoDialogs;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using GAnalytics.GAnalytics;
using Monetization.Services;
using Monetization.Wizards;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.ProgressViewModels
{
    sealed partial class ConversionProgressViewModel
    {
        private readonly ILicenseManagers _licenseManagers;
        private readonly AdvertisingGAnalyticsCollector _advertisingGAnalyticsCollector;
        private readonly IFileCountSurveyDetector _fileCountSurveyDetector;
        private readonly bool _isBusiness;
        private readonly string _country;
        private readonly string _applicationShortName;
        private DelayedGAnalyticsCollector _gAnalyticsCollector;
        private DelayedGAnalyticsCollector _gAnalyticsCollectorForGoldPack;
        private IAdvertisingPage _externalAdvertisingMainPageViewModel;

        public ConversionProgressViewModel(ProcessManagerBase manager, IOptions options, ILicenseManagers licenseManagers,
            AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector, bool isBusiness, ISettings settings, IDravotoDialogShower dialogShower,
            Action updateProgressStateAction, IAnalytics analytics, INavigator navigator, ISellingWizardsManager sellingWizardsManager,
            IFileCountSurveyDetector fileCountSurveyDetector, string country, string applicationShortName, IDravotoPlayer dravotoPlayer,
            IPackRegistry packRegistry)
            : base(manager, options, settings, dialogShower, updateProgressStateAction, analytics, navigator, sellingWizardsManager,
                dravotoPlayer, packRegistry)
        {
            _licenseManagers = licenseManagers;
            _advertisingGAnalyticsCollector = advertisingGAnalyticsCollector;
            _isBusiness = isBusiness;
            _fileCountSurveyDetector = fileCountSurveyDetector;
            _country = country;
            _applicationShortName = applicationShortName;
            BeforeProgressViewShow += OnBeforeProgressViewShow;
        }

        public IAdvertisingPage ExternalAdvertisingMainPageViewModel
        {
            get { return _externalAdvertisingMainPageViewModel; }
            private set
            {
                _externalAdvertisingMainPageViewModel = value;
                OnPropertyChanged("ExternalAdvertisingMainPageViewModel", IsBindingsEnabled);
            }
        }
    }
}
