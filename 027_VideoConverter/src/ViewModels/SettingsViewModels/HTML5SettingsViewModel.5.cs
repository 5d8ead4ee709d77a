/*
 * Backs the HTML5 output-settings dialog. Per-group file-size values are multiplied by the number
 * of chosen groups, so the dialog shows totals. It keeps the typed output path and the list of
 * recent paths in step. ShowProperties prepares the output file name, starts the output-property
 * calculation, shows the modal view, and on close stops the timer and cancels the calculation.
 * CalculationOutputFormatPropertiesFinished publishes the results and refreshes every size
 * property. StartProcess saves the project, refuses to start with no chosen preset, and clears
 * per-track output formats before handing off to the base. Several setters rebind the view by
 * setting DataContext to null and back, so every binding re-reads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.OutputProperties;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Statistics;
using ConverterCommon.ViewModels;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public ICommand OkLimitFileSizeCommand
        {
            get
            {
                // Created on first access and reused after that.
                return _okLimitFileSizeCommand ??
                       (_okLimitFileSizeCommand = new Common.Commands.DelegateCommand(OkLimitFileSize));
            }
        }

        public override int PresetIndex
        {
            get { return _settings.PresetIndex; }
            set
            {
                // A value of -1 is ignored, so clearing the bound selection keeps the stored
                // preset.
                if (value==-1)
                    return;

                _settings.PresetIndex = value;
                OnPropertyChanged("PresetIndex");
                // After the change is announced, the label is refreshed and the output properties
                // are recalculated, in that order.
                UpdateFormatPropertiesLbl();
                CalculateOutputFormatProperties(true);
            }
        }

        public override string Title
        {
            get { return string.Format(QuavaLia.WndTitleOutputParameters, "HTML5"); }
        }

        public override bool ConversionParametersLabelVisibility
        {
            // Always true; the HTML5 label mirrors it, and the cell-phone label is always false.
            get { return true; }
        }

        public bool HTML5ConversionParametersLabelVisibility
        {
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
                // The per-group size is multiplied by the count of true values in IsGroupChosen,
                // with a floor of 1 on the product. For example, 20 MB with 3 chosen groups shows
                // "60 Mb", and with no group chosen it shows "1 Mb".
                return Math.Max(1, OutputFileSizeViewModel.SizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value => value ? 1 : 0)) + " Mb";
            }
        }

        public override long EditedSizeInMBytes
        {
            // The total is shown for all chosen groups, but one per-group value is stored. With no
            // chosen group the value is stored undivided, and the split uses integer division: 100 over 3
            // groups stores 33 and then reads back 99.
            get { return OutputFileSizeViewModel.EditedSizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value1 => value1 ? 1 : 0); }
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value/Math.Max(1, _settings.IsGroupChosen.Values.ToList().Sum(value1 => value1 ? 1 : 0)); }
        }

        public override long MaxSizeInMBytes
        {
            // Scaled the same way but without a floor, so with no chosen group both the maximum
            // and the minimum read 0.
            get { return OutputFileSizeViewModel.MaxSizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value => value ? 1 : 0); }
        }

        public override long MinSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MinSizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value => value ? 1 : 0); }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set
            {
                OutputFileSizeViewModel.SizeCollectionIndex = value;
                // Only the property named by EditedSizeInMBytesString is announced after the index
                // changes.
                OnPropertyChanged(EditedSizeInMBytesString);
            }
        }

        public string ThreeFormatsToolTip
        {
            get
            {
                // The multiple-file tooltip is used only when there is more than one track and
                // joining is off. One track, or joined tracks, get the single-file tooltip.
                if (Track.Tracks.Count > 1 && !JoinSettings.Join)
                    return VideoConverter.MiroVia.WndToolTipHTML5Much;
                
                return VideoConverter.MiroVia.WndToolTipHTML5Single;
            }
        }

        public override string OutputPathCurrent
        {
            get 
            {
                // A blank stored value falls back to the display path of the selected collection
                // entry.
                if (string.IsNullOrWhiteSpace(_outputPathcurrent))
                    return OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;

                return _outputPathcurrent; 
            }

            set
            {
                // Blank input resets to the selected entry. The recursive assignment stores the
                // display path through the non-blank branch below, then manual mode is switched
                // off and the view is rebound.
                if (string.IsNullOrWhiteSpace(value))
                {
                    OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    OutputPathTextChangedManual = false;
                    _propertiesView.DataContext = null;
                    _propertiesView.DataContext = this;
                    return;
                }

                _outputPathcurrent = value;
                // In manual mode, text equal to another entry's Directory selects that entry and
                // returns early, leaving OutputDirectory unchanged here. Text matching the current
                // selection falls through to normalization.
                if (OutputPathTextChangedManual)
                {
                    for (var i = 0; i < OutputPathCollection.Count; i++)
                    {
                        if (OutputPathCollection[i].Directory.Equals(value) && OutputPathSelectedIndex != i)
                        {
                            OutputPathSelectedIndex = i;
                            OnPropertyChanged("OutputPathSelectedIndex");
                            OnPropertyChanged("OutputPathCollection");
                            return;
                        }
                    }
                    // GetFullPath throws on an invalid path. The exception is caught, so
                    // OutputDirectory keeps its previous value while the text keeps what was
                    // typed.
                    try
                    {
                        FormatSettings.OutputDirectory = System.IO.Path.GetFullPath(value);
                    }
                    catch { }
                }
                else
                    FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;

                OnPropertyChanged(OutputPathCurrentString);
                // Rebinding makes the view re-read every property after a manual edit.
                if (OutputPathTextChangedManual)
                {
                    _propertiesView.DataContext = null;
                    _propertiesView.DataContext = this;
                    OutputPathTextChangedManual = true;
                }
            }
        }

        

        public override bool OutputPathTextChangedManual
        {
            get
            {
                return _outputPathTextChangedManual;
            }
            set
            {
                // The setter acts only on a real change. This ends the mutual calls with
                // OutputPathCurrent, whose blank branch sets this flag.
                if (_outputPathTextChangedManual != value)
                {
                    _outputPathTextChangedManual = value;
                    // The flag is already true when OutputPathCurrent is assigned, so entering
                    // manual mode sends the selected entry's directory through the manual branch.
                    // Leaving manual mode shows its display path instead.
                    if (value)
                        OutputPathCurrent = System.IO.Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath);
                    else
                        OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;

                    OnPropertyChanged("OutputPathTextChangedManual");
                }
            }
        }

        public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager,
            IRegedit regedit,
            ConverterCommon.Models.RemoveBranding.IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            Common.Features.IBusinessFeature videoBrandingNotificationFeature,
            GAnalytics.AnalyticsCollectorBase presetAnalyticsCollector, ConverterCommon.Tools.IPackFactory goldPackFactory,
            ConverterCommon.Tools.IPackFactory removeBrandingPackFactory, ConverterCommon.Tools.IPackFactory subtitlesPackFactory,
            ConverterCommon.Models.IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, VideoConverter.Tools.WorkingProject.WorkingProject workingProject,
            ConverterCommon.Models.IOptions options, ConverterCommon.Models.ILicenseCheckers licenseCheckers, ConverterCommon.Models.ITempFolderManager tempFolderManager,
            GAnalytics.Common.IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider,
            Common.Statistics.AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector)
            : base(settings, manager, regedit,
            removeBrandingVisibilityProvider,
            videoBrandingNotificationFeature, presetAnalyticsCollector,
            goldPackFactory, removeBrandingPackFactory, subtitlesPackFactory, urlTracksResolutionStatisticsManager,
            workingProject, options, licenseCheckers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider, advertisingGAnalyticsCollector)
        {
            _settings = settings;
            _workingProject = workingProject;
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            // Whatever _presets held is replaced by one HTML5PresetViewModel per settings preset,
            // in the same order.
            _presets.Clear();
            foreach (var preset in _settings.Presets)
                _presets.Add(new HTML5PresetViewModel(preset));
        }

        public override void ShowProperties()
        {
            // The remove-branding analytics event is sent only when that banner is to be shown.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(GAnalytics.Common.ApplicationEvents.AdvertisingRemoveBrandingOnConversionSettingsShow);
            _outputPropertiesCalc.Init();
            SettingsBase.RewriteExistenedFile = false;
            // Saved so it can be restored at the end if the dialog leaves the output directory
            // empty.
            string oldOutPath = FormatSettings.OutputDirectory;
            // A single track names the output after its title, and several joined tracks use the
            // join title. Several unjoined tracks get an empty name. Each case adds the preset's
            // extension.
            if (Track.Tracks.Count <= 1)
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            else if (JoinSettings.Join)
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + _settings.Preset.FormatFile.Extension;
            else FormatSettings.OutputFileName = "";

            FormatSettings.CorrectnessFileSizeFactor = 1;
            _propertiesView = new Views.HTML5SettingsView();
            _propertiesView.Owner = System.Windows.Application.Current.MainWindow;
            // calculating outputPropertis for current FPS values BitRate values and so on
            CalculateOutputFormatProperties(true);

            // While the dialog is open, every entry shows only its directory; this is undone after
            // it closes.
            foreach (var path in OutputPathCollection)
                path.OnlyDirectoryShow = true;

            // A stored index of -1 means no choice yet, so the first entry is used.
            OutputPathSelectedIndex = (FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex);
            OutputPathTextChangedManual = false;
            // ShowDialog blocks until the window closes, so all the lines after it run only after
            // the dialog is dismissed.
            _propertiesView.DataContext = this;
            (_propertiesView as Views.HTML5SettingsView).ShowDialog(_settings.Format);

            // The timer is stopped and released before any pending calculation is cancelled.
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            if (FormatSettings.OutputDirectory == "")
                FormatSettings.OutputDirectory = oldOutPath;
            CancelCalculationOutputFormatProperties();

            foreach (var path in OutputPathCollection)
                path.OnlyDirectoryShow = false;
        }

        protected override void CalculationOutputFormatPropertiesFinished()
        {
            // The result string is published and the busy flag cleared before the size values are
            // refreshed, and busy-state listeners are notified last.
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;
            IsCalculatingFormatProperties = false;
            UpdateFileSizeValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
        }

        private void UpdateFileSizeValues()
        {
            // The sizes are recomputed first, then every derived size property is announced so the
            // scaled totals re-read.
            _outputFileSizeViewModel.UpdateValues();
            OnPropertyChanged(MaxSizeInMBytesString);
            OnPropertyChanged(MinSizeInMBytesString);
            OnPropertyChanged(LimitSizeRedString);
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged(OutputFileSizeString);
            OnPropertyChanged(EditedSizeInMBytesString);
        }

        public void OkLimitFileSize()
        {
            // Once the limit is applied, only the size and output-file-size properties are
            // announced.
            OutputFileSizeViewModel.OkLimitFileSize();
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged(OutputFileSizeString);
        }

        protected override void StartProcess()
        {
            // The project is saved before the preset check, so it is saved even when starting is
            // refused.
            _workingProject.SaveProject();
            
            // With zero chosen presets, a dialog is shown and processing does not start.
            if (_settings.ChosenPresets.Count == 0)
            {
                DravotoDialog.Show("","");
                return;
            }
            // Each track's output audio and video formats are reset to null, and the output
            // directory is initialized, before the base starts processing.
            foreach(var track in Track.Tracks)
            {
                track.OutputAudioFormat = null;
                track.OutputVideoFormat = null;
            }
            _settings.InitOutputDirectory();
            base.StartProcess();
        }

        protected override void Browse()
        {
            // The folder dialog opens at the current output directory.
            var openfile = new System.Windows.Forms.FolderBrowserDialog();
            openfile.SelectedPath = FormatSettings.OutputDirectory;
            openfile.Description = QuavaLia.ChooseOutputFolder;
            if (openfile.ShowDialog() ==
                System.Windows.Forms.DialogResult.OK)
            {
                for (var i = 0; i < OutputPathCollection.Count; i++)
                {
                    // Directories are compared by exact string equality. A match selects the
                    // existing entry, and the early return also skips the Focus call at the end.
                    if (OutputPathCollection[i].Directory.Equals(openfile.SelectedPath))
                    {
                        OutputPathSelectedIndex = i;
                        OnPropertyChanged("OutputPathSelectedIndex");
                        OnPropertyChanged("OutputPathCollection");
                        return;
                    }
                }
                // The list is capped at five entries. With five present, the oldest at index 0 is
                // dropped, the new folder is added and selected at index 4.
                if (OutputPathCollection.Count >= 5)
                    OutputPathCollection.RemoveAt(0);
                OutputPathCollection.Add(new Common.OutputPathViewModel(FormatSettings.OutputFileName,
                                                                             openfile.SelectedPath));
                // The new entry shows only its directory, like the others while the dialog is
                // open.
                OutputPathCollection[OutputPathCollection.Count - 1].OnlyDirectoryShow = true;
                OutputPathSelectedIndex = OutputPathCollection.Count - 1;
                OnPropertyChanged("OutputPathSelectedIndex");
                OnPropertyChanged("OutputPathCollection");

            }
            // Focus returns to the settings view whether the folder dialog was confirmed or
            // cancelled.
            _propertiesView.Focus();
            
        }
    }
}
