/*
 * Lets the user pick an output format and one of its presets. It shows an estimated output size
 * for each preset, along with the last track's name, duration and thumbnail. Choosing a format
 * calls ChangePresets, which loads that format's settings and hands them to the convert manager.
 * ChangePresets then builds a new OutputPropertiesCalc sharing one SizeEstimator, runs it once per
 * preset to get each size, and refills PresetList. A format requested while a calculation runs is
 * kept in _pendingFormat and retried from CalculationFinished handlers. Selecting a preset writes
 * its index into the current format settings and recalculates.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Presets;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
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
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class ChooseFormatPropertiesViewModel : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// Last format requested while a calculation was running, or null when nothing is waiting.
        /// Only the newest request is kept, because each skipped call overwrites it.
        /// </summary>
        private string _pendingFormat;
        public ChooseFormatPropertiesViewModel(FormatSettings settings, ConvertManager manager,
                                               IConversionProgressUiService progressViewModel, IRegedit regedit,
                                               IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
                                               AnalyticsCollectorBase presetAnalyticsCollector,
                                               IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options,
                                               ITempFolderManager tempFolderManager,
                                               ConversionTimeEstimator conversionTimeEstimator, INavigator navigator,
                                               IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
                                               ILicenseManager goldPackLicenseManager,
                                               IFileCountSurveyDetector fileCountSurveyDetector,
                                               SettingsProvider settingsProvider)
            : base(
                settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider,
                presetAnalyticsCollector,
                urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager,
                conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
            // The same estimator is passed to every calculator that ChangePresets creates.
            _sizeEstimator = new SizeEstimator();
            _presetList = new ObservableCollection<IFullInfoPresetModel>();
            _settingsProvider = settingsProvider;
            // Fills the list from the base presets. The SelectedPresetIndex reset inside
            // recalculates only if _formatSettings is already set.
            FillFullInfoList(Presets);
            _videoName = FormatSettings.OutputFileName;
            // The calculator present at construction rebuilds the presets when it finishes.
            // Calculators built later by `ChangePresets` also report their results and retry a
            // format that was skipped.
            _outputPropertiesCalc.CalculationFinished += () => ChangePresets(_pendingFormat ?? Format);
            // Null when no tracks are loaded, in which case TrackDuration shows the join duration
            // instead.
            _track = Track.Tracks.LastOrDefault();
        }

        public string ChooseFormatProperiesTitle
        {
            get { return QuavaLia.ChooseFormatWndTitleOutputParameters; }
        }

        public string FormatLabelText
        {
            get { return QuavaLia.Format + ":"; }
        }

        public string VideoName
        {
            // Falls back to the output file name when there is no track or the last one has no
            // title.
            get { return Track.Tracks.LastOrDefault()?.Title ?? FormatSettings.OutputFileName; }
        }

        public Image Thumbnail
        {
            // Uses the last track whose thumbnail kind is Letter, or returns null when there is
            // none.
            get { return Track.Tracks.LastOrDefault(track => track.ThumbnailKind == ThumbnailKind.Letter)?.Thumbnail; }
        }

        public string TrackDuration
        {
            get
            {
                if (_track == null)
                    return JoinDuration;
                return TimeSpanToStringConverter.Convert(_track.Duration, false);
            }
        }

        public override void ShowProperties()
        {
            URLTrack t = Track.Tracks.LastOrDefault() as URLTrack;
            // For a URL track, the bound duration and thumbnail are refreshed once its parser
            // reports the detected URL.
            if (t != null)
                t.Parser.DetectedUrl += (sender, result) => Update();

            base.ShowProperties();
        }

        private void Update()
        {
            OnPropertyChanged("TrackDuration");
            OnPropertyChanged("Thumbnail");
        }

        private void FillFullInfoList(System.Collections.Generic.IEnumerable<PresetViewModel> presets)
        {
            PresetList.Clear();
            foreach (var preset in presets)
            {
                // Entries without full info and user presets are left out of the list.
                if (preset.FullInfo != null && !preset.IsUserPreset)
                    PresetList.Add(preset.FullInfo);
            }
            // Resetting the selection runs the SelectedPresetIndex setter. Once format settings
            // are loaded, this writes index 0 back to them and recalculates.
            SelectedPresetIndex = 0;
        }

        public ObservableCollection<IFullInfoPresetModel> PresetList
        {
            get { return _presetList; }
            set
            {
                _presetList = value;
                OnPropertyChanged("PresetList");
            }
        }

        public int SelectedPresetIndex
        {
            get { return _selectedPresetIndex; }
            set
            {
                _selectedPresetIndex = value;
                bool fileSizeWasChanged = false;
                // When _formatSettings is null, the index is only stored and announced. The
                // size-changed flag filled by the calculation is not used afterwards.
                if (_formatSettings!=null)
                {
                    _formatSettings.PresetIndex = value;
                    _outputPropertiesCalc.CalculateProperties(true, ref fileSizeWasChanged);
                }
                OnPropertyChanged("SelectedPresetIndex");
                Update();
            }
        }

        public string SelectedFormat
        {
            get { return _selectedFormat; }
            set
            {
                // Setting the same format again does nothing. A new format rebuilds the presets
                // and refreshes IsRemoveBrandingVisible, which depends on the format.
                if (_selectedFormat != value)
                {
                    _selectedFormat = value;
                    ChangePresets(value);
                    OnPropertyChanged("IsRemoveBrandingVisible");
                }
            }
        }

        public bool IsRemoveBrandingVisible
        {
            // Hidden for MP3 whatever the base rule says.
            get { return SelectedFormat != "MP3" && base.IsRemoveBrandingVisible; }
        }

        void ChangePresets(String format)
        {
            // Skipped while a calculation runs. The `CalculationFinished` handler calls this again
            // for the requested format afterwards.
            if (IsCalculatingFormatProperties)
            {
                _pendingFormat = format;
                return;
            }
            _pendingFormat = null;

            // The result is cast to FormatSettings, so the provider must return that type for the
            // requested format.
            _formatSettings = (FormatSettings)_settingsProvider.GetSettings(format);
            _manager.UpdateSettings(_formatSettings);
            // Replaces the calculator held in the field; the new one shares the same size
            // estimator.
            _outputPropertiesCalc = new OutputPropertiesCalc(_formatSettings, Track.Tracks, _options, _sizeEstimator);
            _outputPropertiesCalc.CalculationFinished += CalculationOutputFormatPropertiesFinished;
            _outputPropertiesCalc.CalculationFinished += () =>
            {
                if (_pendingFormat != null)
                    ChangePresets(_pendingFormat);
            };
            var presets = new System.Collections.Generic.List<PresetViewModel>();

            bool fileSizeWasChanged = false;
            // Each preset is selected in turn and calculated so its size can be read. The loop
            // leaves PresetIndex on the last preset until FillFullInfoList resets the selection to
            // 0.
            for (int i = 0; i < _formatSettings.Presets.Count; i++)
            {
                _formatSettings.PresetIndex = i;
                _outputPropertiesCalc.CalculateProperties(true, ref fileSizeWasChanged);

                // Only the exact string "MP3" gets the MP3 preset model; every other format gets
                // the video one.
                PresetViewModel model = format == "MP3"
                                            ? (PresetViewModel)new MP3PresetViewModel(_formatSettings.Preset)
                                            : new VideoPresetViewModel(_formatSettings.Preset);
                // Sizes are truncated at each step and shown in the largest unit that is not zero.
                // For example, 5,242,880 bytes gives 5120 KB and 5 MB, shown as "5Mb". 800,000
                // bytes gives 781 KB and 0 MB, shown as "781Kb". About 1.9 GB shows as "1Gb".
                long fileSize = _outputPropertiesCalc.AutoSizeInBytes / 1024;
                long sizeInMbytes = fileSize / 1024;
                long sizeInGbytes = sizeInMbytes / 1024;
                model.FullInfo.Size = sizeInGbytes == 0
                    ? sizeInMbytes == 0 ? string.Format("{0}Kb", fileSize) : string.Format("{0}Mb", sizeInMbytes)
                    : string.Format("{0}Gb", sizeInGbytes);
                presets.Add(model);
            }

            FillFullInfoList(presets);
        }
    }
}
