/*
 * Drives the output settings window for cell phone formats. The constructor fills the pass
 * encoding choices and rebuilds the preset list from the format settings. Output size values are
 * delegated to OutputFileSizeViewModel. ShowProperties prepares the output file name and output
 * path, starts the property calculation, shows the window, and cancels any calculation still
 * running once navigation returns. Changing PresetIndex refreshes file names, the format label and
 * the calculated properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Tools;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.Models.RemoveBranding;
using VideoConverter.Tools.WorkingProject;
using GAnalytics;
using VideoConverter;
using Common.Tools.License;
using Monetization.Wizards;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.ConversionEstimation;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetrAnalyticsCollector, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, IConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
            ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetrAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
            // Two entries, so index 0 and index 1 are the only valid pass choices for this format.
            PassEncodingCollection = new ObservableCollection<string>()
            {
                MiroVia.WndLbl1PassEncoding,
                MiroVia.WndLbl2PassEncoding,
            };

            // Presets
            _presets.Clear();
            // Replaces whatever presets the base class loaded with CellPhonePresetViewModel
            // wrappers, one per preset in the settings, in the same order.
            foreach (var current in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(current));
            }
        }

        public override String OutputFileSize
        {
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }

        /// <summary>
        /// Always false. CellPhoneConversionParametersLabelVisibility returns this value, so it is
        /// false too.
        /// </summary>
        public override Boolean ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// Left empty, so editing and creating presets do nothing in this window.
        /// </summary>
        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }
        public Boolean CellPhoneConversionParametersLabelVisibility
        {
            get
            {
                return ConversionParametersLabelVisibility;
            }
        }

        public Boolean HTML5ConversionParametersLabelVisibility
        {
            get
            {
                return false;
            }
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            }
            InitCalculationOutputFormatProperties();

            SettingsBase.RewriteExistenedFile = false;
            
            var oldOutputDirectory = FormatSettings.OutputDirectory;


            // Picks the output name from the track layout. A single track uses its title, for
            // example "clip" with extension "mp4" gives "clip.mp4". Joined tracks use the join
            // title. Separate batch files get an empty name.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else if (JoinSettings.Join)
            {
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                FormatSettings.OutputFileName = "";
            }

            FormatSettings.CorrectnessFileSizeFactor = 1;

            CalculateOutputFormatProperties();
            // A stored index of -1 means no path was chosen, and the first entry is selected
            // instead.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;

            _navigator.NavigateTo(this);
            // If the window left the output directory empty, the directory from before it opened
            // is restored.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = oldOutputDirectory;
            }

            CancelCalculationOutputFormatProperties();
        }

        public override long MaxSizeInMBytes
        {
            get
            {
                return OutputFileSizeViewModel.MaxSizeInMBytes;
            }
        }

        public override long MinSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MinSizeInMBytes; }
        }

        public override Int64 EditedSizeInMBytes
        {
            get 
            {
                return OutputFileSizeViewModel.EditedSizeInMBytes;
            }
            set
            {
                OutputFileSizeViewModel.EditedSizeInMBytes = value;
            }
        }

        public override Int32 SizeCollectionIndex
        {
            get
            {
                return OutputFileSizeViewModel.SizeCollectionIndex;
            }
            set
            {
                OutputFileSizeViewModel.SizeCollectionIndex = value;
            }
        }

        public override int PresetIndex
        {
            get { return _settings.PresetIndex; }
            set
            {
                // -1 is ignored, so a cleared list selection does not change the chosen preset. A
                // real index updates the settings and then refreshes file names, the format label
                // and the output properties, in that order.
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    UpdateFilenames();
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties();
                }
            }
        }
    }
}
