/*
 * Declares an abstract base shared by the cell phone view model. It adds no members and only
 * passes every dependency unchanged to VideoFormatPropertiesViewModel.
 */
using Common;
using Common.Presets;
using Common.Tools;
using Common.Services;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.Models.RemoveBranding;
using VideoConverter.Tools.WorkingProject;
using GAnalytics;
using Analytics;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.ConversionEstimation;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Gives cell phone style format windows a common type without changing any behavior of
    /// VideoFormatPropertiesViewModel.
    /// </summary>
    public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// Protected, so only derived view models can build it. Every argument goes to the base
        /// constructor in the same order.
        /// </summary>
        protected BaseCellPhoneHtml5PropertiesViewModel(FormatSettings settings, ConvertManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetAnalyticsCollector, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, IConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics, Monetization.Wizards.ISellingWizardsManager sellingWizardsManager, Common.Tools.License.ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
        }
    }
}
