/*
 * View model for the HTML5 output settings dialog. Size figures are the per-group values from the
 * output file size model multiplied by the number of chosen groups, and an edited total is divided
 * back across them. The output path can come either from a list of recent directories or from
 * manual text entry, and the two path properties call each other to keep the text and the mode in
 * step. ShowProperties prepares file names and path entries, blocks on the modal view, then cleans
 * up timers and restores the directory. StartProcess saves the project, refuses to start with no
 * chosen preset, and resets per-track formats before handing off to the base.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.DravotoDialogs;
using Common.Models.Packs;
using Common.Presets;
using Common.Tools;
using Common.Tools.Mediator;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using GAnalytics;
using GAnalytics.Common;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Models.Packs.SpecPacks;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;
using ConverterCommon.Models.Packs;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public ICommand OkLimitFileSizeCommand
        {
            // The command is created on first access and reused after that.
            get { return _okLimitFileSizeCommand ?? (_okLimitFileSizeCommand = new DelegateCommand(OkLimitFileSize)); }
        }

        public override int PresetIndex
        {
            get { return ((ConvertSettings) _settings).PresetIndex; }
            set
            {
                // An index of -1 is ignored, leaving the stored preset and the format properties
                // unchanged.
                if (value != -1)
                {
                    ((ConvertSettings) _settings).PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    UpdateFormatPropertiesLbl();
                    // A new preset changes the output format, so its properties are recalculated
                    // right away.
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
            get { return ConversionParametersLabelVisibility; }
        }
        public bool CellPhoneConversionParametersLabelVisibility
        {
            get { return false; }
        }
        public override string OutputFileSize
        {
            // Per-group size times the number of chosen groups, with a floor of 1. For example, 20
            // MB with 3 chosen groups shows "60 Mb", and no chosen group shows "1 Mb".
            get { return (Math.Max(1,OutputFileSizeViewModel.SizeInMBytes*((_settings.IsGroupChosen.Values).ToList().Sum(value => value ? 1 : 0)))) + " Mb"; }
        }
        public override long EditedSizeInMBytes
        {
            // The getter has no floor: with no chosen group it reads 0, unlike OutputFileSize.
            get { return OutputFileSizeViewModel.EditedSizeInMBytes * ((_settings.IsGroupChosen.Values).ToList().Sum(value1 => value1 ? 1 : 0)); }
            // The divisor is the group count, taken as at least 1 when no group is chosen.
            // Division truncates: 100 over 3 groups stores 33, which
            // reads back as 99.
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value / Math.Max(1, (_settings.IsGroupChosen.Values).ToList().Sum(value1 => value1 ? 1 : 0)); }
        }
        public override long MaxSizeInMBytes
        {
            // Scaled by the chosen-group count in the same way, so with no chosen group it is 0.
            get { return OutputFileSizeViewModel.MaxSizeInMBytes * ((_settings.IsGroupChosen.Values).ToList().Sum(value => value ? 1 : 0)); }
        }
        public override long MinSizeInMBytes
        {
            // Scaled by the chosen-group count, as MaxSizeInMBytes is.
            get { return OutputFileSizeViewModel.MinSizeInMBytes * ((_settings.IsGroupChosen.Values).ToList().Sum(value => value ? 1 : 0)); }
        }
        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set { OutputFileSizeViewModel.SizeCollectionIndex = value;
                // Only EditedSizeInMBytes is announced here; the other size properties are
                // refreshed through UpdateFileSizeValues.
                OnPropertyChanged("EditedSizeInMBytes");
                }
        }

        public string ThreeFormatsToolTip
        {
            get
            {
                // The multi-format tooltip applies only when there are several tracks and joining
                // is off; one track, or joined tracks, gets the single tooltip.
                if (Track.Tracks.Count > 1 && !JoinSettings.Join)
                {
                    return MiroVia.WndToolTipHTML5Much;
                }
                return MiroVia.WndToolTipHTML5Single;
            }
        }

        public override string OutputPathCurrent
        {
            // With no text stored yet, the display path of the selected list entry is shown.
            get { return string.IsNullOrWhiteSpace(_outputPathcurrent) ? OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath : _outputPathcurrent; }
            set
            {
                // Blank input is replaced by the selected entry's display path, then manual mode
                // is switched off. Setting DataContext to null and back makes every binding in the
                // view read its value again.
                if (string.IsNullOrWhiteSpace(value))
                {
                    OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;

                    OutputPathTextChangedManual = false;
                    _propertiesView.DataContext = null;
                    _propertiesView.DataContext = this;

                    return;
                }

                _outputPathcurrent = value;

                if (OutputPathTextChangedManual)
                {
                    // Manual text that exactly matches the directory of a different list entry (a
                    // case-sensitive string compare) selects that entry and returns early.
                    // OutputDirectory is then left unchanged and OutputPathCurrent is not
                    // announced.
                    for (int count = 0; count < OutputPathCollection.Count; count++)
                    {
                        if (OutputPathCollection[count].Directory.Equals(value) && OutputPathSelectedIndex != count)
                        {
                            OutputPathSelectedIndex = count;
                            OnPropertyChanged("OutputPathSelectedIndex");
                            OnPropertyChanged("OutputPathCollection");
                            return;
                        }
                    }
                    try
                    {
                        // GetFullPath resolves relative text against the process's current
                        // directory. Text it cannot parse throws, and the exception is swallowed,
                        // so the previous OutputDirectory stays.
                        FormatSettings.OutputDirectory = System.IO.Path.GetFullPath(value);
                    }
                    catch { }
                }
                else
                {
                    // Outside manual mode the directory always comes from the selected list entry,
                    // whatever the text value is.
                    FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;
                }

                OnPropertyChanged("OutputPathCurrent");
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
            get { return _outputPathTextChangedManual; }
            set
            {
                // Runs only on a real change. Entering manual mode shows just the folder of the
                // selected entry's file path, and leaving it shows the full display path. Each
                // assignment goes back through the OutputPathCurrent setter with the new mode
                // already stored.
                if (_outputPathTextChangedManual != value)
                {
                    _outputPathTextChangedManual = value;
                    if (value)
                    {
                        OutputPathCurrent = System.IO.Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath);
                    }
                    else
                    {
                        OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    }
                    OnPropertyChanged("OutputPathTextChangedManual");
                }
            }
        }

        public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager,
            IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetAnalyticsCollector, IPackFactoriesProvider packFactoriesProvider, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options, ILicenseManagers licenseManagers, ITempFolderManager tempFolderManager, IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, ConversionTimeEstimator conversionTimeEstimator,object showProgressArgs)
            : base(settings, manager, regedit,removeBrandingVisibilityProvider, presetAnalyticsCollector, packFactoriesProvider, urlTracksResolutionStatisticsManager, workingProject, options, licenseManagers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider, conversionTimeEstimator, showProgressArgs)
        {
            // Clears _presets and refills it with one HTML5PresetViewModel per preset in the
            // settings, in the same order.
            _settings = settings;
            _workingProject = workingProject;
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            _presets.Clear();
            foreach (Preset preset in ((ConvertSettings)_settings).Presets)
            {
                _presets.Add(new HTML5PresetViewModel(preset));
            }
        }

        public override void ShowProperties()
        {
            // The remove-branding analytics event is sent only when that offer is visible.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(ApplicationEvents.RemoveBrandingAdvertisingOnConversionWindowShow);
            }

            _outputPropertiesCalc.Init();
            SettingsBase.RewriteExistenedFile = false;
            // Kept so the directory can be restored if the dialog leaves it empty.
            string oldOutputDirectory = FormatSettings.OutputDirectory;
            // One track takes its own title for the file name and joined tracks take the join
            // title, each with the preset's extension. Separate multiple tracks get an empty name.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + ((ConvertSettings)_settings).Preset.FormatFile.Extension;
            }
            else if (JoinSettings.Join)
            {
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + ((ConvertSettings)_settings).Preset.FormatFile.Extension;
            }
            else
            {
                FormatSettings.OutputFileName = "";
            }
            FormatSettings.CorrectnessFileSizeFactor = 1;
            _propertiesView = new HTML5SettingsView {Owner = System.Windows.Application.Current.MainWindow};
            CalculateOutputFormatProperties(true);
            // While the dialog is open, every list entry shows only its directory; the loop after
            // the dialog turns this off again.
            foreach (var outputPathViewModel in OutputPathCollection)
            {
                outputPathViewModel.OnlyDirectoryShow = true;
            }
            // A stored index of -1 falls back to the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            // If manual mode was on, turning it off also resets the path text to the selected
            // entry's display path.
            OutputPathTextChangedManual = false;
            _propertiesView.DataContext = this;
            (_propertiesView as HTML5SettingsView).ShowDialog(((SettingsBase) _settings).Format);
            // The properties timer is stopped and dropped so it cannot fire after the dialog has
            // closed.
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            // An empty directory left by the dialog is replaced by the value saved before it
            // opened.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = oldOutputDirectory;
            }
            CancelCalculationOutputFormatProperties();

            foreach (var outputPathViewModel in OutputPathCollection)
            {
                outputPathViewModel.OnlyDirectoryShow = false;
            }
        }

        protected override void CalculationOutputFormatPropertiesFinished()
        {
            // When the calculation finishes, the properties text is published, the busy flag is
            // cleared, and the size figures are refreshed before the flag change is announced.
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;
            IsCalculatingFormatProperties = false;
            UpdateFileSizeValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
        }

        private void UpdateFileSizeValues()
        {
            // The per-group values are updated first, so the announced properties read fresh
            // numbers multiplied by the group count.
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
            // The limit is applied in the file size model, then the size string and the total are
            // announced again.
            OutputFileSizeViewModel.OkLimitFileSize();
            base.OnPropertyChanged(SizeInMBytesString);
            base.OnPropertyChanged("OutputFileSize");
        }

        protected override void StartProcess()
        {
            // The project is saved before validation, so even a refused start leaves a saved
            // project.
            _workingProject.SafeSaveProject(null);
            // With no chosen preset, a message is shown and the conversion does not start.
            if (_settings.ChosenPresets.Count == 0)
            {
                DravotoDialog.Show(Banner.uk__, Banner.Please_choose_at_least_one_device);
                return;
            }
            foreach (Track track in Track.Tracks)
            {
                // Clearing the per-track output formats before the base StartProcess runs means
                // none of them carries over from an earlier conversion.
                track.OutputAudioFormat = null;
                track.OutputVideoFormat = null;
            }

            // The output directory is initialized before the base process starts.
            _settings.InitOutputDirectory();

            base.StartProcess();
        }

        protected override void Browse()
        {
            // The folder browser opens at the current output directory.
            var fbd = new FolderBrowserDialog { SelectedPath = FormatSettings.OutputDirectory, Description = QuavaLia.ChooseOutputFolder };
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                for (int count = 0; count < OutputPathCollection.Count; count++)
                {
                    // A folder already in the list is only selected, so no duplicate entry is
                    // added.
                    if (OutputPathCollection[count].Directory.Equals(fbd.SelectedPath))
                    {
                        OutputPathSelectedIndex = count;
                        OnPropertyChanged("OutputPathSelectedIndex");
                        OnPropertyChanged("OutputPathCollection");
                        return;
                    }
                }
                // The list is capped at five entries: when five are present, the oldest one at
                // index 0 is removed before the new one is added, which keeps the count at five.
                if (OutputPathCollection.Count >= 5)
                {
                    OutputPathCollection.RemoveAt(0);
                }
                OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, fbd.SelectedPath));
                // The new entry shows only its directory, as the other entries do while the dialog
                // is open.
                OutputPathCollection[OutputPathCollection.Count-1].OnlyDirectoryShow = true;
                OutputPathSelectedIndex = OutputPathCollection.Count - 1;
                OnPropertyChanged("OutputPathSelectedIndex");
                OnPropertyChanged("OutputPathCollection");
            }
            // Focus goes back to the properties view whether the folder choice was confirmed or
            // cancelled.
            _propertiesView.Focus();
        }
    }
}
