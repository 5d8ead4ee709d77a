/*
 * Drives a window where the user first picks a format and then one of its presets. Each preset
 * shows an estimated output size, and the selected track's title, thumbnail and duration are shown
 * alongside. Changing SelectedFormat calls ChangePresets. That call swaps in the format's settings
 * from SettingsProvider, pushes them to the manager and progress view, builds a new
 * OutputPropertiesCalc, and runs it once per preset to fill the list. A format chosen while a
 * calculation is running is kept in _pendingFormat and retried when the calculation finishes.
 * StartProcessCommand logs an analytics event and then runs the base start logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC.ChooseFormatPropertiesEvents;
using Common;
using Common.Commands;
using Common.Presets;
using Common.Services;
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
using VideoConverter.Properties;
using VideoConverter.Services;
using VideoConverter.Tools.WorkingProject;
using Common.Tools;
using SplitTesting;
using Toggling;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    [ShouldBeRemovedWithFeature(typeof(RemoveNewPresetSplitTestIncompleteFeature))]
    [Obsolete("Useless dependency")]
    public partial class ChooseFormatPropertiesViewModelOld : VideoFormatPropertiesViewModel
    {
        /// <summary>
        /// One estimator instance is shared by every OutputPropertiesCalc that ChangePresets
        /// creates.
        /// </summary>
        private readonly SizeEstimator _sizeEstimator = new SizeEstimator();

        /// <summary>
        /// Subscribes to the base calculator's finish event so the presets for the current format
        /// are rebuilt when it completes. The track shown is the last one in the list, or null when
        /// there are none. The progress view model is taken only from a
        /// ConversionProgressUiService. The licensed branding provider is kept so it can be
        /// restored after switching away from MP3.
        /// </summary>
        public ChooseFormatPropertiesViewModelOld(
            FormatSettings settings, ConvertManager manager, IConversionProgressUiService progressViewModel,
            IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetAnalyticsCollector,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options,
            ITempFolderManager tempFolderManager, IConversionTimeEstimator conversionTimeEstimator, INavigator navigator,
            IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector, SettingsProvider settingsProvider)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options,
                tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
            _settingsProvider = settingsProvider;
            FillFullInfoList(Presets);

            _videoName = FormatSettings.OutputFileName;

           _outputPropertiesCalc.CalculationFinished += () => ChangePresets(Format);

            _track = Track.Tracks.LastOrDefault();
            if (progressViewModel is ConversionProgressUiService)
                _conversionProgressViewModel = (progressViewModel as ConversionProgressUiService).ConversionProgressViewModel;
            _removeBrandingVisibilityProviderWithLicenses = removeBrandingVisibilityProvider;
            OnOpenCommand = new DelegateCommand(OnOpenCommandExecute);
        }

        public String ChooseFormatProperiesTitle
        {
            get { return QuavaLia.ChooseFormatWndTitleOutputParameters; }
        }

        public String FormatLabelText
        {
            get
            {
                return QuavaLia.Format + ":";
            }
        }
        public string VideoName
        {
            get
            {
                // Uses the last track's title, and falls back to the output file name when there
                // is no track or its title is null.
                return Track.Tracks.LastOrDefault()?.Title ?? FormatSettings.OutputFileName;
            }
        }

        public Image Thumbnail
        {
            get
            {
                // Takes the last track whose thumbnail kind is Preview, or null if none has one.
                return Track.Tracks.LastOrDefault(track => track.ThumbnailKind == ThumbnailKind.Preview)?.Thumbnail;
            }
        }

        public String TrackDuration
        {
            get
            {
                // _track is captured in the constructor. Without a track, the join duration is
                // shown instead.
                if (_track == null)
                    return JoinDuration;
                return TimeSpanToStringConverter.Convert(_track.Duration, false);
            }
        }

        public override void ShowProperties()
        {
            // For a URL track, subscribes to its parser's DetectedUrl so the duration and
            // thumbnail refresh once the URL is resolved. A new handler is added on each call.
            var track = Track.Tracks.LastOrDefault() as URLTrack;
            if (track != null)
            {
                MediaSiteParser parser = track.Parser;
                parser.DetectedUrl += delegate
                {
                    Update();
                };
            }

            _analytics.HandleEvent(new ShowPresetWindowEvent());

            base.ShowProperties();
        }

        private void Update()
        {
            OnPropertyChanged("TrackDuration");
            OnPropertyChanged("Thumbnail");
        }
        /// <summary>
        /// Always rebuilds PresetList from presets that have FullInfo and are not user presets.
        /// When needsToReloadBasePresets is set, Presets is rebuilt from the same entries and ends
        /// with an "add your preset" entry.
        /// </summary>
        private void FillFullInfoList(IEnumerable<PresetViewModel> presets, Boolean needsToReloadBasePresets = false)
        {
            PresetList.Clear();

            if (needsToReloadBasePresets)
                Presets.Clear();

            foreach (var preset in presets)
            {
                if (preset.FullInfo != null && !preset.IsUserPreset)
                {
                    PresetList.Add(preset.FullInfo);
                    if (needsToReloadBasePresets)
                        Presets.Add(preset);
                }
            }
            if (needsToReloadBasePresets)
                Presets.Add(new PresetViewModel(Resources.addPreset, QuavaLia.WndLblAddYourPreset + "...", true));
        }

        private ObservableCollection<IFullInfoPresetModel> _presetList = new ObservableCollection<IFullInfoPresetModel>();
        public ObservableCollection<IFullInfoPresetModel> PresetList
        {
            get
            {
                return _presetList;
            }
            set
            {
                _presetList = value;
                OnPropertyChanged("PresetList");
            }
        }

        private int _selectedPresetIndex;
        public int SelectedPresetIndex
        {
            get { return _selectedPresetIndex; }
            // Updates both the settings and the base PresetIndex, then recalculates properties for
            // the new preset. The calculation is skipped while no format settings are loaded.
            set
            {
                _selectedPresetIndex = value;
                if (_formatSettings != null)
                {
                    _formatSettings.PresetIndex = value;
                    PresetIndex = value;
                    
                    Boolean needToRecalculateSizeEstimation = false;
                    _outputPropertiesCalc.CalculateProperties(true, ref needToRecalculateSizeEstimation, 0L);
                }
                OnPropertyChanged("SelectedPresetIndex");
                Update();
            }
        }

        private String _selectedFormat;
        public String SelectedFormat
        {
            get { return _selectedFormat; }
            set
            {
                // Assigning the current format again does nothing, which avoids rebuilding the
                // preset list.
                if (_selectedFormat == value)
                    return;
                _selectedFormat = value;
                ChangePresets(value);
                OnPropertyChanged("IsRemoveBrandingVisible");
            }
        }

        private ICommand _startProcessCommand;
        public ICommand StartProcessCommand
        {
            get
            {
                // Created once on first access and reused afterwards.
                return _startProcessCommand ??
                       (_startProcessCommand = new DelegateCommand(() =>
                       {
                           var analyticName = GetPresetAnalyticName();
                           _analytics.HandleEvent(new ClickDownloadEvent(SelectedFormat, analyticName));
                           StartProcessExecute();
                       }));
            }
        }

        private String _pendingFormat;

        private void RetryPendingFormat()
        {
            if (_pendingFormat != null)
                ChangePresets(_pendingFormat);
        }

        private void ChangePresets(String format)
        {
            // While a calculation is running the format is kept; the CalculationFinished handler
            // calls this again afterwards.
            if (IsCalculatingFormatProperties)
            {
                _pendingFormat = format;
                return;
            }
            _pendingFormat = null;

            // The base presets are reloaded only when settings were already loaded and the format
            // really changes.
            bool needsToReloadBasePresets = (_formatSettings != null && format != _formatSettings.Format);
            _formatSettings = _settingsProvider.GetSettings(format);
            _manager.UpdateSettings(_formatSettings);
           
            _conversionProgressViewModel.UpdateSettings(_formatSettings);
            // MP3 uses a provider that never shows the branding offer, and every other format
            // restores the licensed provider.
            _removeBrandingVisibilityProvider = format == "MP3" 
                ? new RemoveBrandingNothingShownVisibilityProvider() 
                : _removeBrandingVisibilityProviderWithLicenses;

            _outputPropertiesCalc = new OutputPropertiesCalc(_formatSettings, Track.Tracks, _options, _sizeEstimator);
            _outputPropertiesCalc.CalculationFinished += CalculationOutputFormatPropertiesFinished;
            _outputPropertiesCalc.CalculationFinished += () => RetryPendingFormat();

            var filteredPresets = new List<PresetViewModel>();
            Boolean needToRecalculateSizeEstimation = false;
            // Selects each preset in turn and calculates its properties to read its size estimate.
            // User presets are skipped only after the calculation, so they are left out of the
            // list.
            for (int i = 0; i < _formatSettings.Presets.Count; i++)
            {
                _formatSettings.PresetIndex = i;
                _outputPropertiesCalc.CalculateProperties(true, ref needToRecalculateSizeEstimation, 0L);
                if (_formatSettings.Preset.IsUserPreset)
                    continue;

                var preset = format == "MP3"
                    ? (PresetViewModel) new MP3PresetViewModel(_formatSettings.Preset)
                    : new VideoPresetViewModel(_formatSettings.Preset);
                // Sizes are truncated by integer division and shown in the largest unit that is
                // not zero. For example, 3,000,000 bytes is 2929 KB, 2 MB and 0 GB, giving "2Mb".
                // 500,000 bytes is 488 KB and 0 MB, giving "488Kb".
                var size = _outputPropertiesCalc.AutoSizeInBytes / 1024L;
                var sizeInMBytes = size / 1024L;
                var sizeInGBytes = sizeInMBytes / 1024L;
                preset.FullInfo.Size = sizeInGBytes == 0
                    ? sizeInMBytes == 0
                        ? string.Format("{0}Kb", size)
                        : string.Format("{0}Mb", sizeInMBytes)
                    : string.Format("{0}Gb", sizeInGBytes);
                filteredPresets.Add(preset);
            }
            FillFullInfoList(filteredPresets, needsToReloadBasePresets);
            // The loop left the last preset selected, so this resets the selection to the first
            // preset and recalculates it.
            SelectedPresetIndex = 0;

            UpdateOutputFileName();
        }

        private void UpdateOutputFileName()
        {
            // The name is the last track's title plus the preset's extension, and the current
            // output directory is kept. For example, "C:\Out\a.avi" with title "clip" and
            // extension "mp4" becomes "C:\Out\clip.mp4". With no track the title part is empty. A
            // path with no directory part keeps just the file name.
            FormatSettings.OutputFileName = Track.Tracks.LastOrDefault()?.Title + "." + _formatSettings.Preset.FormatFile.Extension;
            OutputPathCurrent = Path.Combine(Path.GetDirectoryName(OutputPathCurrent) ?? string.Empty, FormatSettings.OutputFileName);
        }

        private void OnOpenCommandExecute()
        {
            _analytics.HandleEvent(new ShowPresetWindowFormatsEvent(SelectedFormat));
        }
    }
}
