/*
 * Adds an abstract layer between VideoFormatPropertiesViewModel and the view models derived from
 * it, such as CellPhonePropertiesViewModel. It declares no fields, properties or methods of its
 * own. Its only member is a constructor that passes every dependency to the base class unchanged.
 */
using System;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.ViewModels;
using GAnalytics;
using Monetization.Wizards;
using Common.Tools;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.WizardsController;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Tools;
using Common;
using Analytics.Events.FVC;
using Analytics.Events.FVC.NewDesignRemoveBranding;
using Common.Services;
using Analytics;
using Toggling.Experiments;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Abstract, so it is built only through a derived class such as CellPhonePropertiesViewModel.
    /// </summary>
    public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// Every argument is forwarded in the same order to VideoFormatPropertiesViewModel. Any
        /// change to the base signature must be mirrored here and in every derived constructor.
        /// </summary>
        protected BaseCellPhoneHtml5PropertiesViewModel(
            FormatSettings settings,
            ConvertManager manager, 
            IProgressViewModel progressViewModel, 
            IRegedit regedit, 
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetAnalyticsCollector, 
            Action<RemoveBrandingPackPurchaseFormSource> installRemoveBrandingPackAction,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, 
            WorkingProject workingProject, IOptions options,
            ILicenseManagers licenseManagers, 
            ITempFolderManager tempFolderManager, 
            ConversionTimeEstimator conversionTimeEstimator,
            Action<Action> onRemoveBrandingCompletedAction,
            bool isFvcNewDesignRbExperimentEnabled,
            INavigator navigator, 
            IAnalytics analytics,
            IAvailableExperimentsRegistry availableExperimentsRegistry)
            : base(settings, 
            manager, 
            progressViewModel, 
            regedit, 
            removeBrandingVisibilityProvider, 
            presetAnalyticsCollector, 
            installRemoveBrandingPackAction, 
            urlTracksResolutionStatisticsManager, 
            workingProject, 
            options, 
            licenseManagers, 
            tempFolderManager, 
            conversionTimeEstimator, 
            onRemoveBrandingCompletedAction, 
            isFvcNewDesignRbExperimentEnabled,
            navigator, 
            analytics,
            availableExperimentsRegistry)
        {
        }
    }
}
