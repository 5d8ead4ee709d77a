/*
 * Abstract base for format settings view models, including CellPhonePropertiesViewModel. It adds
 * no members of its own and forwards every dependency unchanged to VideoFormatPropertiesViewModel,
 * so all the behaviour it passes on comes from that class.
 */
using Common.Presets;
using Common.Presets.PresetCollections;
using Common.Tools;
using Common.DravotoDialogs;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using GAnalytics;
using MiroVia = VideoConverter.Properties.MiroVia;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Models.Presets;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using Analytics;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Adding nothing here means that changes affecting its subclasses belong in
    /// VideoFormatPropertiesViewModel or in the subclasses themselves.
    /// </summary>
    public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// The constructor is protected, so only subclasses can create it; its arguments map one
        /// for one, in order, onto the base constructor.
        /// </summary>
        protected BaseCellPhoneHtml5PropertiesViewModel(FormatSettings settings,
            ConvertManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetAnalyticsCollector,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, 
            WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager,
            ConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics, Monetization.Wizards.ISellingWizardsManager sellingWizardsManager,
            IDravotoDialogShower dialogShower)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, dialogShower)
        { }
    }
}
