/*
 * Provides an abstract layer between the video format settings view models and
 * VideoFormatPropertiesViewModel, adding no state or behaviour of its own. Its only member, the
 * constructor, hands every dependency straight to the parent, so all settings, conversion,
 * licensing and analytics handling comes from there.
 */
#region Using directives

using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Services;
using GAnalytics;
using Microsoft.Win32;
using VideoConverter.Tools.WorkingProject;
using ConvertSettings = ConverterCommon.Models.ConvertSettings;
using Analytics;
using VideoConverter.Tools;
using ConverterCommon.Models.ConvertSettings;
using Monetization.Wizards;

#endregion

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Being abstract, it can only be created through a derived class, which inherits the parent's
    /// behaviour unchanged.
    /// </summary>
    public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        #region Constructor

        /// <summary>
        /// Forwards all eighteen arguments to the base constructor in the same order without
        /// checking them, so any null handling is left to the parent.
        /// </summary>
        protected BaseCellPhoneHtml5PropertiesViewModel(
            ConvertSettings.FormatSettings settings,
            ConvertManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetAnalyticsCollector, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, IConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector, IPrefixProvider prefixProvider, ILicenseValidator megaPackLicenseValidator)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector, prefixProvider, megaPackLicenseValidator)
        {
        }
        #endregion
    }
}
