/*
 * Adapts the shared cell phone and HTML5 settings model to cell phone output. The constructor
 * fills the preset list from the format settings and sets the one-pass and two-pass encoding
 * choices. Size limits and the size collection pass straight through to OutputFileSizeViewModel.
 * ShowProperties sets the default output file name, starts the property calculation and opens the
 * settings window modally. When the window closes, it stops the timer, puts back the output
 * directory if it was cleared, and cancels any running calculation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Presets;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using ConverterCommon.ViewModels.Presets;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Tools;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;
using Common.Models.Packs;
using GAnalytics;
using GAnalytics.Common;


namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        private readonly IAnalyticsCollectorProvider _removeBrandingPackAnalyticsCollectorProvider;

        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, Common.Tools.IRegedit regedit, 
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetrAnalyticsCollector, IPackFactoriesProvider packFactoriesProvider,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            WorkingProject workingProject, IOptions options, ILicenseManagers licenseManagers,
            ITempFolderManager tempFolderManager, IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, ConversionTimeEstimator conversionTimeEstimator, object showProgressArgs)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider, 
            presetrAnalyticsCollector, packFactoriesProvider, urlTracksResolutionStatisticsManager,
            workingProject, options, licenseManagers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider, conversionTimeEstimator, showProgressArgs)
        {
            // Stored here as well as passed to the base class, because ShowProperties sends the
            // nag-screen event through it.
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            // Two choices, in the order one-pass then two-pass encoding.
            PassEncodingCollection = new ObservableCollection<string> { MiroVia.WndLbl1PassEncoding, MiroVia.WndLbl2PassEncoding };
            // Clears the list filled by the base class and refills it with cell phone preset
            // wrappers, one for each preset in the settings.
            _presets.Clear();
            foreach (Preset preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }

        public override string OutputFileSize
        {
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }

        /// <summary>
        /// Always hidden for this format, and CellPhoneConversionParametersLabelVisibility returns
        /// this same value.
        /// </summary>
        public override bool ConversionParametersLabelVisibility
        {
            get { return false; }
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

        #region Methods

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(ApplicationEvents.DisplayNagScreenOnOutputSettings);
            }
            // The calculation is set up before the file name and size factor change, and it is
            // first run once the view exists.
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            // Saved so it can be put back if the directory is empty when the dialog closes.
            string currentDir = FormatSettings.OutputDirectory;
            // With zero or one track, the name comes from the first track's title plus the
            // preset's extension; a title "Holiday" with extension "mp4" gives "Holiday.mp4". Zero
            // tracks would fail here, so at least one track is expected.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                // With several tracks, joined output gets the join title plus the extension; batch
                // output gets an empty name.
                FormatSettings.OutputFileName = JoinSettings.Join ?
                    JoinSettings.Instance.Title + "." + _settings.Preset.FormatFile.Extension : "";
            }
            // Resets the size correction factor to 1.0 each time the dialog opens.
            FormatSettings.CorrectnessFileSizeFactor = 1.0;
            _propertiesView = new HTML5SettingsView { Owner = System.Windows.Application.Current.MainWindow };
            OnPropertyChanged("LimitSizeMargin");
            CalculateOutputFormatProperties(true);
            // A stored index of -1 means none was chosen, so the first output path is selected.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            // DataContext is set only after the name, paths and calculation are ready, so the
            // bindings read the prepared values.
            _propertiesView.DataContext = this;
            _propertiesView.ShowDialog();
            // After the modal window closes, the timer is stopped and dropped whatever the
            // window's result.
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            if (FormatSettings.OutputDirectory == "")
                FormatSettings.OutputDirectory = currentDir;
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
            get
            {
                return OutputFileSizeViewModel.MinSizeInMBytes;
            }
        }

        public override long EditedSizeInMBytes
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

        public override int SizeCollectionIndex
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
            get
            {
                return _settings.PresetIndex;
            }
            set
            {
                // An index of -1 means nothing is selected, and it is ignored so the stored preset
                // stays. Any other value updates the file names and labels and starts a
                // recalculation.
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    UpdateFilenames();
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties(true);
                }
            }
        }
        #endregion
    }
}
