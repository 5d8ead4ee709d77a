/*
 * Edits HTML5 output settings, where several presets (output groups) can be chosen together. Size
 * values shown to the user are the per-format size from OutputFileSizeViewModel multiplied by the
 * number of chosen groups, and edits are divided back. The output path can be picked from a
 * collection of recent folders, typed by hand or chosen with a folder dialog. Typed text is
 * matched against the collection before it becomes the output directory. ShowProperties prepares
 * the file name, calculation and path display, then navigates to the view, and afterwards restores
 * or undoes that setup. StartProcess saves the project and can expand playlists. It then refuses
 * to start when no preset is chosen, and otherwise clears track formats before handing off to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Commands;
using Common.DravotoDialogs;
using Common.Models;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.OutputFileSizeViewModel;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using GAnalytics;
using Monetization.Services;
using Monetization.Wizards;
using Toggling;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public ICommand OkLimitFileSizeCommand
        {
            get
            {
                // The command is created on first access and then reused.
                return _okLimitFileSizeCommand ??
                       (_okLimitFileSizeCommand =
                           new DelegateCommand(OkLimitFileSize));
            }
        }

        public override int PresetIndex
        {
            get { return _settings.PresetIndex; }
            set
            {
                // An index of -1 is ignored, leaving the stored preset unchanged. Any other index
                // updates the label and starts a recalculation.
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties(true);
                }
            }
        }

        public override string Title
        {
            get { return string.Format(QuavaLia.WndTitleOutputParameters, "HTML5"); }
        }

        public override bool ConversionParametersLabelVisibility
        {
            get { return true; }
        }

        public bool HTML5ConversionParametersLabelVisibility
        {
            // Mirrors the base label visibility, which is true here. The cell phone label is fixed
            // at false.
            get { return ConversionParametersLabelVisibility; }
        }

        public bool CellPhoneConversionParametersLabelVisibility
        {
            get { return false; }
        }

        public override string OutputFileSize
        {
            get
            {
                // Each chosen group counts as 1. A 40 MB size with 3 chosen groups shows "120 Mb",
                // and with none chosen the Math.Max floor shows "1 Mb".
                return
                    Math.Max(1,
                        OutputFileSizeViewModel.SizeInMBytes *
                        _settings.IsGroupChosen.Values.ToList()
                            .Sum(value => value ? 1 : 0)) +
                    " Mb";
            }
        }

        public override long EditedSizeInMBytes
        {
            get
            {
                // Unlike the displayed size, this getter has no floor, so with no chosen group it
                // returns 0.
                return OutputFileSizeViewModel.EditedSizeInMBytes *
                       _settings.IsGroupChosen.Values.ToList()
                           .Sum(value => value ? 1 : 0);
            }
            // The total is divided back by the chosen-format count with integer division, so 100
            // MB over 3 formats stores 33 MB and reads back as 99 MB. With no format chosen, the
            // count is taken as 1.
            set
            {
                OutputFileSizeViewModel.EditedSizeInMBytes = value / Math.Max(1, _settings.IsGroupChosen.Values.ToList()
                                                                              .Sum(value1 => value1 ? 1 : 0));
            }
        }

        public override long MaxSizeInMBytes
        {
            get
            {
                // The maximum and minimum bounds are scaled by the same chosen-group count as the
                // edited size.
                return OutputFileSizeViewModel.MaxSizeInMBytes *
                       _settings.IsGroupChosen.Values.ToList()
                           .Sum(value => value ? 1 : 0);
            }
        }

        public override long MinSizeInMBytes
        {
            get
            {
                return OutputFileSizeViewModel.MinSizeInMBytes *
                       _settings.IsGroupChosen.Values.ToList()
                           .Sum(value => value ? 1 : 0); ;
            }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set
            {
                // Changing the size selection only raises a notification for EditedSizeInMBytes.
                OutputFileSizeViewModel.SizeCollectionIndex = value;
                OnPropertyChanged("EditedSizeInMBytes");
            }
        }

        public string ThreeFormatsToolTip
        {
            get
            {
                // Several tracks that are not joined produce several outputs, which gets a
                // different tooltip from a single or joined output.
                if (Track.Tracks.Count > 1 && !JoinSettings.Join)
                    return MiroVia.WndToolTipHTML5Much;
                return MiroVia.WndToolTipHTML5Single;
            }
        }

        public override string OutputPathCurrent
        {
            get
            {
                // Text typed by hand takes priority; otherwise the selected entry's display path
                // is shown.
                if (!String.IsNullOrWhiteSpace(_outputPathcurrent))
                    return _outputPathcurrent;
                return
                    OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
            }
            set
            {
                // Blank input resets the path by assigning the selected entry's display path
                // through this same setter, and then turns manual mode off.
                if (String.IsNullOrWhiteSpace(value))
                {
                    OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    OutputPathTextChangedManual = false;
                    return;
                }

                _outputPathcurrent = value;
                // In manual mode, typed text that equals a directory in the collection at a
                // different index just selects that entry and returns. In that case
                // OutputDirectory and OutputPathCurrent are not updated here.
                if (OutputPathTextChangedManual)
                {
                    for (int i = 0; i < OutputPathCollection.Count; i++)
                        if (OutputPathCollection[i].Directory.Equals(value) && OutputPathSelectedIndex != i)
                        {
                            OutputPathSelectedIndex = i;
                            OnPropertyChanged("OutputPathSelectedIndex");
                            OnPropertyChanged("OutputPathCollection");
                            return;
                        }
                    // Text that Path.GetFullPath rejects raises an exception that is swallowed,
                    // leaving OutputDirectory at its last value.
                    try
                    {
                        FormatSettings.OutputDirectory = System.IO.Path.GetFullPath(value);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Outside manual mode, the directory comes from the selected collection entry.
                    FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;
                }
                OnPropertyChanged("OutputPathCurrent");
                if (OutputPathTextChangedManual)
                    OutputPathTextChangedManual = true;
            }
        }

        public override bool OutputPathTextChangedManual
        {
            get { return _outputPathTextChangedManual; }
            set
            {
                // The field is updated before OutputPathCurrent is assigned, so that setter
                // already sees the new mode. Turning manual mode on shows the directory part of
                // the selected file path; turning it off shows the display path.
                if (_outputPathTextChangedManual != value)
                {
                    _outputPathTextChangedManual = value;
                    OutputPathCurrent = value ? System.IO.Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath)
                        : OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    OnPropertyChanged("OutputPathTextChangedManual");
                }
            }
        }

        public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager,
            IConversionProgressUiService progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetAnalyticsCollector, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            VideoConverter.Tools.WorkingProject.WorkingProject workingProject,
            IOptions options, ITempFolderManager tempFolderManager,
            IConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics,
            ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector,
            IPrefixProvider prefixProvider, ILicenseValidator megaPackLicenseValidator)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager,
            conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector, prefixProvider, megaPackLicenseValidator)
        {
            _settings = settings;
            _workingProject = workingProject;

            // The preset list is cleared and rebuilt with one HTML5PresetViewModel per settings
            // preset, in the same order.
            _presets.Clear();
            foreach (var p in _settings.Presets)
                _presets.Add(new HTML5PresetViewModel(p));
        }

        public override void ShowProperties()
        {
            // Raises the analytics event only when the remove-branding option is visible.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            _outputPropertiesCalc.Init();
            // The overwrite flag is reset each time the window opens.
            SettingsBase.RewriteExistenedFile = false;
            var oldOutputDirectory = FormatSettings.OutputDirectory;
            // One track gives its title plus the preset extension, so "clip" with "mp4" becomes
            // "clip.mp4". Joined tracks use the join title, and separate tracks get an empty name.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                if (JoinSettings.Join)
                    FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." +
                                                    _settings.Preset.FormatFile.Extension;
                else
                    FormatSettings.OutputFileName = "";
            }
            FormatSettings.CorrectnessFileSizeFactor = 1;
            CalculateOutputFormatProperties(true);
            // While the window is set up, entries display only their directory.
            foreach (var viewModel in OutputPathCollection)
                viewModel.OnlyDirectoryShow = true;
            // A stored index of -1 selects the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            _navigator.NavigateTo(this);
            // After navigation, an empty output directory is restored to its earlier value.
            // Pending calculation is cancelled and entries return to showing full paths.
            if ((FormatSettings.OutputDirectory) == "")
                FormatSettings.OutputDirectory = oldOutputDirectory;
            CancelCalculationOutputFormatProperties();
            foreach (var viewModel in OutputPathCollection)
                viewModel.OnlyDirectoryShow = false;
        }

        protected override void CalculationOutputFormatPropertiesFinished()
        {
            // When a calculation finishes, its properties string is published, the calculating
            // flag is cleared and the size bounds are refreshed.
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;
            IsCalculatingFormatProperties = false;
            UpdateFileSizeValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
        }

        private void UpdateFileSizeValues()
        {
            // Size values are recomputed first, and then every size property is announced.
            // LimitSizeRedString and SizeInMBytesString are passed as property names.
            _outputFileSizeViewModel.UpdateValues();
            OnPropertyChanged("MaxSizeInMBytes");
            OnPropertyChanged("MinSizeInMBytes");
            OnPropertyChanged(LimitSizeRedString);
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged("OutputFileSize");
            OnPropertyChanged("EditedSizeInMBytes");
        }

        public void OkLimitFileSize()
        {
            // Confirms the size limit, then refreshes the size text and the displayed output size.
            OutputFileSizeViewModel.OkLimitFileSize();
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged("OutputFileSize");
        }

        protected override void StartProcess()
        {
            // The project is saved before any checks, so it is saved even when no preset is
            // chosen.
            _workingProject.SafeSaveProject(null);
            // playlist substitution
            if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
            {
                // A snapshot is taken so the loop can change Track.Tracks without enumerating it
                // at the same time. Each playlist's videos are appended at the end, so [A, P(x,
                // y), B] becomes [A, B, x, y].
                var playlists = Track.Tracks.Where(t => t is URLPlayListTrack).ToList();
                foreach (var playlist in playlists)
                {
                    Track.Tracks.Remove(playlist);
                    Track.Tracks.AddRange(((URLPlayListTrack)playlist).VideoTracks);
                }

                // The event is sent once per start, however many playlists were expanded.
                if (playlists.Any())
                    _analytics.HandleEvent(new FvcStartPlaylistDownloadEvent());
            }
            // With no preset chosen, a message is shown and the base start never runs.
            if (_settings.ChosenPresets.Count == 0)
            {
                ShowNoPresetChosen();
            }
            else
            {
                // Every track's output audio and video formats are cleared, and the output
                // directory is initialised, before the base start runs.
                foreach (var track in Track.Tracks)
                {
                    track.OutputAudioFormat = null;
                    track.OutputVideoFormat = null;
                }
                _settings.InitOutputDirectory();
                base.StartProcess();
            }
        }

        /// <summary>
        /// The message that no format is chosen; its window (a WPF type) is touched only when it is shown, not where the
        /// job starts (not inlined), so the job runs where WPF is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowNoPresetChosen()
        {
            DravotoDialog.Show("", "");
        }

        protected override void Browse()
        {
            // The folder dialog opens at the current output directory.
            var browseDialog = new FolderBrowserDialog
            {
                SelectedPath = FormatSettings.OutputDirectory,
                Description = QuavaLia.ChooseOutputFolder
            };

            var dialogResult = browseDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                for (int i = 0; i < OutputPathCollection.Count; i++)
                {
                    // A folder already in the collection is simply selected, and no entry is
                    // added.
                    if (OutputPathCollection[i].Directory.Equals(browseDialog.SelectedPath))
                    {
                        OutputPathSelectedIndex = i;
                        OnPropertyChanged("OutputPathSelectedIndex");
                        OnPropertyChanged("OutputPathCollection");
                        return;
                    }
                }
                // The collection keeps at most 5 folders. With 5 already present, the oldest at
                // index 0 is removed, so adding keeps the count at 5.
                if (OutputPathCollection.Count >= 5)
                    OutputPathCollection.RemoveAt(0);
                OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, browseDialog.SelectedPath));
                // The new entry shows only its directory, and it becomes the selected entry.
                OutputPathCollection[OutputPathCollection.Count - 1].OnlyDirectoryShow = true;
                OutputPathSelectedIndex = OutputPathCollection.Count - 1;
                OnPropertyChanged("OutputPathSelectedIndex");
                OnPropertyChanged("OutputPathCollection");
            }
        }
    }
}
