/*
 * Settings screen for cell phone output. It fills the pass encoding choices, wraps each preset
 * from the format settings, forwards the file size properties to OutputFileSizeViewModel, and
 * recalculates output properties when the preset changes. ShowProperties sets the output file name
 * from the track count and join mode, starts the estimate, and navigates to the view. Afterwards
 * it restores the output directory if it was left empty and cancels the estimate. Editing and
 * creating presets do nothing for this format.
 */
using Common.Presets;
using Common.Presets.PresetCollections;
using Common.Tools;
using Common.DravotoDialogs;
using Common.Services;
using ConverterCommon.DataConverters;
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
using MiroVia = VideoConverter.Properties.MiroVia;
using System.Collections.ObjectModel;
using VideoConverter.Models;
using VideoConverter.Models.Converters;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Models.Presets;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using System.Windows;
using JetBrains.Annotations;
using Analytics;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public CellPhonePropertiesViewModel(FormatSettings settings,
            ConvertManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetrAnalyticsCollector,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options,
            ITempFolderManager tempFolderManager, ConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics
            , ISellingWizardsManager sellingWizardsManager, IDravotoDialogShower dialogShower)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetrAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject,
            options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, dialogShower)
        {

            // There are two choices, 1-pass at index 0 and 2-pass at index 1.
            PassEncodingCollection =
                new ObservableCollection<string>
                    {
                        MiroVia.WndLbl1PassEncoding,
                        MiroVia.WndLbl2PassEncoding
                    };

            // The list is cleared first, so it holds one CellPhonePresetViewModel per entry of
            // _settings.Presets, in the same order.
            _presets.Clear();
            foreach (var p in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(p));
            }
        }

        protected override bool NeedToShowThreeSecPopupForThisFormat
        {
            get
            {
                return true;
            }
        }

        public override string OutputFileSize
        {
            get
            {
                // All size properties delegate to OutputFileSizeViewModel, and this class keeps no
                // size state of its own.
                return OutputFileSizeViewModel.OutputFileSize;
            }
        }

        public override bool ConversionParametersLabelVisibility
        {
            // Always false; CellPhoneConversionParametersLabelVisibility returns this value, so
            // both labels stay hidden.
            get { return (false); }
        }

        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }

        public bool CellPhoneConversionParametersLabelVisibility
        {
            get { return ConversionParametersLabelVisibility; }
        }
        
        public bool HTML5ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new Analytics.Events.FVC.RemoveBrandingOutputFormShownEvent(Format));
            }

            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            
            // Saved so it can be put back if the directory is empty after the view closes.
            string oldOutputDirectory = FormatSettings.OutputDirectory;
            if (Track.Tracks.Count <= 1)
            {
                // A count of one or less still reads Tracks[0], so at least one track must exist.
                // A track titled "clip" with extension mp4 gives "clip.mp4".
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else if (JoinSettings.Join)
            {
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                // Several tracks that are not joined get an empty output file name.
                FormatSettings.OutputFileName = "";
            }
            FormatSettings.CorrectnessFileSizeFactor = 1;
            CalculateOutputFormatProperties(true);

            // A stored index of -1 means no selection and falls back to the first path entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            _navigator.NavigateTo(this);
            // The restore and the cancel below run only after NavigateTo returns.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = oldOutputDirectory;
            }
            CancelCalculationOutputFormatProperties();

        }

        public override long MaxSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MaxSizeInMBytes; }
        }

        public override long MinSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MinSizeInMBytes;}
        }

        public override long EditedSizeInMBytes
        {
            get { return OutputFileSizeViewModel.EditedSizeInMBytes;}
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value;}
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set { OutputFileSizeViewModel.SizeCollectionIndex = value; }
        }

        public override int PresetIndex
        {
            get { return _settings.PresetIndex;}
            set
            {
                // -1, which a list control reports when its selection is cleared, is ignored, so
                // the stored preset stays.
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    // After the index is stored, file names, the properties label and the estimate
                    // are refreshed in that order.
                    UpdateFilenames();
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties(true);
                }
            }
        }
    }
}
