/*
 * Abstract settings view model that adds no members of its own. Its one protected constructor
 * forwards all fourteen dependencies, in the same order, to VideoFormatPropertiesViewModel.
 * Everything a derived type does therefore comes from that base or from the derived type itself.
 */
using System;
using Common;
using Common.Models.Packs;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using GAnalytics;
using GAnalytics.Common;
using VideoConverter.Tools;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Tools.RemoveBranding;
using VideoConverter.ViewModels.TrackViewModels;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Being abstract, this class can only be created through a subclass, which inherits the base
    /// behaviour unchanged.
    /// </summary>
    public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// No argument is checked or changed here. Even showProgressArgs, typed as Object, goes to
        /// the base as given.
        /// </summary>
        protected BaseCellPhoneHtml5PropertiesViewModel(FormatSettings settings, ConvertManager manager, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetAnalyticsCollector, 
            IPackFactoriesProvider packFactoriesProvider, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, 
            WorkingProject workingProject, IOptions options, ILicenseManagers licenseManagers, ITempFolderManager tempFolderManager,
            IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, ConversionTimeEstimator conversionTimeEstimator,
            Object showProgressArgs)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector, packFactoriesProvider, 
            urlTracksResolutionStatisticsManager, workingProject, options, licenseManagers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider,
            conversionTimeEstimator, showProgressArgs)
        {
        }
    }
}
