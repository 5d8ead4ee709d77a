/*
 * Abstract layer between VideoFormatPropertiesViewModel and format view models such as
 * CellPhonePropertiesViewModel. It adds no members of its own and only forwards its constructor
 * arguments to the base class, unchanged and in the same order.
 */
using Analytics;
using Common;
using Common.Presets;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using GAnalytics;
using Monetization.Wizards;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.FileFormat.PartOfFamily.FamilyFormatFileMerger;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public abstract class
        BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// Protected, so only derived view models can build it. Every dependency, from the settings
        /// and convert manager to the file-count survey detector, goes straight to the base
        /// constructor, so derived classes must supply the full set.
        /// </summary>
        protected BaseCellPhoneHtml5PropertiesViewModel(FormatSettings settings, ConvertManager manager,
            IConversionProgressUiService progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetAnalyticsCollector,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject,
            IOptions options, ITempFolderManager tempFolderManager, ConversionTimeEstimator conversionTimeEstimator,
            INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
            ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(
                settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector,
                urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager,
                conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
        }
    }
}
