/*
 * Backs the cell-phone output settings dialog, built on the shared cell-phone/HTML5 base view
 * model. The constructor sets up the 1-pass/2-pass encoding choices and rebuilds the preset list
 * from the format settings. Size-related properties are passed straight through to
 * OutputFileSizeViewModel. ShowProperties picks a default output file name from the track count
 * and join mode, shows HTML5SettingsView modally, and afterwards stops pending calculation work
 * and restores the output folder if it was left empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Common;
using Common.Downloader;
using Common.Features;
using Common.Presets;
using Common.Statistics;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.ViewModels;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;
using GAnalytics.Common;
using GAnalytics;
using ConverterCommon.Tools.Mediator;
using MiddleChainInterface;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        #region Constructor

        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, IRegedit regedit, 
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IBusinessFeature videoBrandingNotificationFeature, AnalyticsCollectorBase presetrAnalyticsCollector, IPackFactory goldPackFactory, IPackFactory removeBrandingPackFactory,
            IPackFactory subtitlesPackFactory, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            WorkingProject workingProject, IOptions options, ILicenseCheckers licenseCheckers,
            ITempFolderManager tempFolderManager, IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider, videoBrandingNotificationFeature, presetrAnalyticsCollector, goldPackFactory, removeBrandingPackFactory,
            subtitlesPackFactory, urlTracksResolutionStatisticsManager, workingProject, options, licenseCheckers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider, advertisingGAnalyticsCollector)
        {
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            // Two entries: 1-pass encoding at index 0 and 2-pass at index 1.
            PassEncodingCollection = new ObservableCollection<string>
                                         {
                                             MiroVia.WndLbl1PassEncoding,
                                             MiroVia.WndLbl2PassEncoding,
                                         };

            // Replaces whatever the base placed in _presets with one CellPhonePresetViewModel per
            // preset, in the order of _settings.Presets.
            _presets.Clear();
            foreach (Preset preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }

        #endregion

        #region Import/Export

        #region SizeCalculation

        /// <summary>
        /// Size text, limits and selection all come from OutputFileSizeViewModel; none are kept
        /// here.
        /// </summary>
        public override string OutputFileSize
        {
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }

        #endregion

        #region Commands
        
        /// <summary>
        /// Always false, so the cell-phone label property below is always false too.
        /// </summary>
        public override bool ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// Overridden with an empty body, so editing and creating presets do nothing for this
        /// format.
        /// </summary>
        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }

        #endregion

        #region View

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
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(ApplicationEvents.BrandingOctoberClickMakeBR);
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            // Kept so the folder can be restored if the dialog leaves the output directory empty.
            string savedFolder = FormatSettings.OutputDirectory;
            // One track: its title plus the preset extension, so a title "clip" with extension
            // "mp4" gives "clip.mp4". Joined tracks use the join title. Batch output leaves the
            // name empty.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + '.' + _settings.Preset.FormatFile.Extension;
            }
            else if (JoinSettings.Join)
            {
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + '.' + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                FormatSettings.OutputFileName = "";
            }
            // Reset to 1.0 on every opening, before the output properties are recalculated.
            FormatSettings.CorrectnessFileSizeFactor = 1.0;
            // The HTML5 settings window is reused for cell phones, owned by the application's main
            // window.
            _propertiesView = new HTML5SettingsView { Owner = System.Windows.Application.Current.MainWindow };
            OnPropertyChanged("LimitSizeMargin");
            CalculateOutputFormatProperties(true);

            // -1 means no stored path choice and falls back to the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;

            // The DataContext is bound only after the name, estimate and path index are ready,
            // just before the modal ShowDialog.
            _propertiesView.DataContext = this;

            _propertiesView.ShowDialog();

            // Runs whatever the dialog result was: the timer is stopped, the folder is restored if
            // emptied, and any running calculation is cancelled.
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = savedFolder;
            }
            CancelCalculationOutputFormatProperties();
        }

        #endregion

        #endregion

        #region Properties

        public override long MaxSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MaxSizeInMBytes; }
        }

        public override long MinSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MinSizeInMBytes; }
        }

        public override long EditedSizeInMBytes
        {
            get { return OutputFileSizeViewModel.EditedSizeInMBytes; }
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value; }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set { OutputFileSizeViewModel.SizeCollectionIndex = value; }
        }

        /// <summary>
        /// -1, as sent when a list selection is cleared, is ignored. Any other index is stored,
        /// then file names, labels and the output estimate are refreshed in that order.
        /// </summary>
        public override int PresetIndex
        {
            get { return _settings.PresetIndex; }
            set
            {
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
