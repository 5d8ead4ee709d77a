/*
 * Backs the cell-phone output settings screen on a base shared with HTML5 output. The constructor
 * offers one-pass and two-pass encoding choices and rebuilds the preset list from the settings'
 * presets. Output size values are delegated to OutputFileSizeViewModel. ShowProperties starts an
 * output estimate, chooses a default file name from the tracks, shows the screen and cancels the
 * estimate afterward. Changing the preset refreshes file names, labels and the estimate.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Windows;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using Common;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using VideoConverter.Properties;
using VideoConverter.Tools;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using Analytics;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Services;
using Monetization;
using Monetization.Wizards;
using Toggling;
using Toggling.Experiments;
using Toggling.Experiments.RemoveBrandingInApp;
using Common.Services;
using ConverterCommon.Models.ConversionEstimation;
using VideoConverter.Models.Manager;
using Common.Tools;

#endregion

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, IProgressViewModel progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetrAnalyticsCollector,
            Action<RemoveBrandingPackPurchaseFormSource> installRemoveBrandingPackAction, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            WorkingProject workingProject, IOptions options, ILicenseManagers licenseManagers, ITempFolderManager tempFolderManager,
            IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, IAnalytics analytics, ICompatibilityChecker compatibilityChecker,
            IExperiment<RemoveBrandingInAppExperimentVariants> inAppExperiment, ConversionTimeEstimator conversionTimeEstimator,
            Action<Action> onRemoveBrandingCompletedAction, INavigator navigator) :
            base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetrAnalyticsCollector,
                installRemoveBrandingPackAction, urlTracksResolutionStatisticsManager, workingProject, options,
                licenseManagers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider,
                analytics, compatibilityChecker, inAppExperiment, conversionTimeEstimator, onRemoveBrandingCompletedAction, navigator)
        {
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;

            // The one-pass label comes first and the two-pass label second.
            PassEncodingCollection = new ObservableCollection<string>
            {
                MiroVia.WndLbl1PassEncoding,
                MiroVia.WndLbl2PassEncoding
            };

            // Clearing first leaves exactly one CellPhonePresetViewModel per settings preset, in
            // the same order.
            _presets.Clear();
            foreach (var preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }

        #region output size editing and Abstact realization

        public override string OutputFileSize
        {
            // The size-related members below read from and write to OutputFileSizeViewModel rather
            // than keeping their own state.
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }

        public override bool ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// Editing and creating presets are no-ops for cell-phone output.
        /// </summary>
        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }

        public bool CellPhoneConversionParametersLabelVisibility
        {
            // This is always false, because the inherited visibility it reads is overridden to
            // false.
            get { return ConversionParametersLabelVisibility; }
        }

        public bool HTML5ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        #endregion Abstact realization

        #region Public Methods

        // Shows properties of video

        public override void ShowProperties()
        {
            #region Analytics
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(
                    GAnalytics.Common.ApplicationEvents.BD_Conversion_Settings_WithWatermark);
            }
            #endregion Analytics

            // The estimate started here is cancelled once navigation returns at the end of this
            // method.
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            // The current directory is remembered so it can be restored if the screen leaves it
            // empty.
            string path = FormatSettings.OutputDirectory;
            // A single track gives its title plus the preset extension, for example "Clip" and
            // "mp4" make "Clip.mp4". Joined tracks use the join title, and separate tracks get an
            // empty name.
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
            // The size correction factor is reset to 1 on every open before the estimate runs.
            FormatSettings.CorrectnessFileSizeFactor = 1;
            CalculateOutputFormatProperties(true);
            // An output path index of -1 selects the first path.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            _navigator.NavigateTo(this);

            // If the directory was emptied while the screen was shown, the value saved before
            // navigation is restored.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = path;
            }
            CancelCalculationOutputFormatProperties();
        }


        public override long MaxSizeInMBytes { get { return OutputFileSizeViewModel.MaxSizeInMBytes; } }

        public override long MinSizeInMBytes { get { return OutputFileSizeViewModel.MinSizeInMBytes; } }

        public override long EditedSizeInMBytes { get { return OutputFileSizeViewModel.EditedSizeInMBytes; } set { OutputFileSizeViewModel.EditedSizeInMBytes = value; } }

        public override int SizeCollectionIndex { get { return OutputFileSizeViewModel.SizeCollectionIndex; } set { OutputFileSizeViewModel.SizeCollectionIndex = value; } }

        public override int PresetIndex
        {
            get
            {
                return _settings.PresetIndex;
            }
            set
            {
                // A value of -1 is ignored. Any other value stores the index, notifies, and
                // refreshes file names, the properties label and the estimate, in that order.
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

        #endregion Public Methods
    }
}
