/*
 * Edits HTML5 output settings in a modal dialog that can output several formats at once. Each size
 * figure shown is the per-format figure from OutputFileSizeViewModel multiplied by the number of
 * chosen format groups. When the user edits the total, it is divided back across those groups. The
 * output folder works in two modes. In selection mode the combobox entry supplies the directory.
 * In manual mode the typed text is matched against the entries or resolved as a path.
 * ShowProperties prepares the file name and path list, shows the dialog and then undoes the
 * temporary display state. StartProcess and Browse handle starting the conversion and choosing a
 * folder.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Features;
using Common.Presets;
using Common.Statistics;
using Common.Tools;
using ConverterCommon;
using ConverterCommon.Appearance;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConversionRatio;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using GAnalytics;
using GAnalytics.Common;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public ICommand OkLimitFileSizeCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same command
                // instance.
                return _okLimitFileSizeCommand = _okLimitFileSizeCommand ?? new DelegateCommand(OkLimitFileSize);
            }
        }

        public override int PresetIndex
        {
            get { return ((ConvertSettings)_settings).PresetIndex; }

            set
            {
                // An index of -1 is ignored, which keeps the stored preset. Only a real selection
                // updates the label and starts a recalculation of the output properties.
                if (value != -1)
                {
                    ((ConvertSettings)_settings).PresetIndex = value;

                    OnPropertyChanged("PresetIndex");

                    UpdateFormatPropertiesLbl();

                    CalculateOutputFormatProperties();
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
            // The count is the number of true values in IsGroupChosen. Example: 12 MB per format
            // with 3 chosen groups shows "36 Mb". With no group chosen the product is 0, and
            // Math.Max turns it into "1 Mb".
            get { return Math.Max(1, OutputFileSizeViewModel.SizeInMBytes * _settings.IsGroupChosen.Values.ToList().Sum(value => value ? 1 : 0)).ToString() + " Mb"; }
        }

        public override long EditedSizeInMBytes
        {
            get
            {
                // Example: an edited size of 30 MB per format with 3 chosen groups reads as 90.
                return OutputFileSizeViewModel.EditedSizeInMBytes * _settings.IsGroupChosen.Values.ToList().Sum(value1 => value1 ? 1 : 0);
            }
            set
            {
                // Integer division spreads the total across the chosen groups, and Math.Max(1,
                // ...) avoids dividing by zero when none is chosen. Example: 100 with 3 groups
                // stores 33, which reads back as 99.
                OutputFileSizeViewModel.EditedSizeInMBytes = value / Math.Max(1, _settings.IsGroupChosen.Values.ToList().Sum(value1 => value1 ? 1 : 0));
            }
        }

        public override long MaxSizeInMBytes
        {
            get
            {
                return OutputFileSizeViewModel.MaxSizeInMBytes * _settings.IsGroupChosen.Values.ToList().Sum(value => value ? 1 : 0);
            }
        }

        public override long MinSizeInMBytes
        {
            get
            {
                return OutputFileSizeViewModel.MinSizeInMBytes * _settings.IsGroupChosen.Values.ToList().Sum(value => value ? 1 : 0);
            }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set
            {
                OutputFileSizeViewModel.SizeCollectionIndex = value;
                // The edited size depends on the entry chosen in the inner view model, so its
                // binding is refreshed after the index changes.
                OnPropertyChanged("EditedSizeInMBytes");
            }
        }

        public string ThreeFormatsToolTip
        {
            get
            {
                // The multi-file tooltip applies when several tracks are converted to separate
                // files, that is, when there is more than one track and they are not joined.
                if (ConverterCommon.Models.Tracks.Track.Tracks.Count > 1 && !JoinSettings.Join)
                    return MiroVia.WndToolTipHTML5Much;
                return MiroVia.WndToolTipHTML5Single;
            }
        }

        public override string OutputPathCurrent
        {
            get
            {
                // When no text is stored, the display path of the selected combobox entry is
                // shown.
                if (String.IsNullOrWhiteSpace(_outputPathcurrent))
                {
                    return OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                }
                return _outputPathcurrent;
            }
            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Empty input returns to selection mode. This assignment runs the setter again
                    // with the entry's non-empty path. The DataContext is then reset to rebuild
                    // all bindings.
                    OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    OutputPathTextChangedManual = false;
                    _propertiesView.DataContext = null;
                    _propertiesView.DataContext = this;
                    return;
                }
                // Example: typing the directory of an entry that is not selected only switches the
                // selection. The already selected entry fails the index check and is resolved as a
                // full path instead.
                _outputPathcurrent = value;

                // path typed manually
                if (OutputPathTextChangedManual)
                {
                    // look for needed path in collection
                    for (int i = 0; i < OutputPathCollection.Count; i++)
                    {
                        // found - select it and exit
                        if (OutputPathCollection[i].Directory.Equals(value) && OutputPathSelectedIndex != i)
                        {
                            OutputPathSelectedIndex = i;
                            OnPropertyChanged("OutputPathSelectedIndex");
                            OnPropertyChanged("OutputPathCollection");
                            return;
                        }
                    }

                    // wasn't found -> try to find real directory by this path
                    try
                    {
                        // GetFullPath throws on malformed text. In that case the output directory
                        // keeps its previous value.
                        FormatSettings.OutputDirectory = System.IO.Path.GetFullPath(value);
                    }
                    // give up - maybe they will fit in real models properties
                    catch {}
                }
                else
                {
                    // In selection mode the directory always comes from the selected combobox
                    // entry.
                    FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;
                }

                OnPropertyChanged("OutputPathCurrent");

                // need to change properties to refresh border around textbox
                if (OutputPathTextChangedManual)
                {
                    // Clearing and restoring the DataContext makes the view re-evaluate its
                    // bindings, so the border around the text box is redrawn.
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
                
                // Acts only on a real change, so assigning the same mode again leaves the path
                // text as it is.
                if (_outputPathTextChangedManual != value)
                {
                    // The field is stored before OutputPathCurrent is assigned, because that
                    // setter branches on the new mode.
                    _outputPathTextChangedManual = value;

                    // user types
                    if (value)
                    {
                        // collection path shows as entire directory
                        OutputPathCurrent = System.IO.Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath);
                    }
                    // user selects
                    else
                    {
                        // combobox path shows as directory
                        OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    }
                    OnPropertyChanged("OutputPathTextChangedManual");
                }
            }
        }

        public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
                                      IBusinessFeature videoBrandingNotificationFeature, IBusinessFeature superSpeedPackFeature, GAnalytics.AnalyticsCollectorBase presetAnalyticsCollector, IPackFactory goldPackFactory, IPackFactory removeBrandingPackFactory, IPackFactory subtitlesPackFactory, IPackFactory superSpeedPackFactory, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, VideoConverter.Tools.WorkingProject.WorkingProject workingProject, IOptions options, ILicenseCheckers licenseCheckers,
                                      ConverterCommon.Models.ITempFolderManager tempFolderManager, IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector, ProgressViewFactory viewFactory, Action updateProgressStateAction,
                                      bool isSuperSpeedPackEnabled, ConversionTimeEstimator conversionTimeEstimator, IAnalyticsCollectorProvider amplitudeAnalyticCollectorProvider, IConversionRatioUpdater conversionRatioUpdater, IAdditionalPaymentParameters additionalPaymentParameters)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider, videoBrandingNotificationFeature, superSpeedPackFeature, presetAnalyticsCollector, goldPackFactory, removeBrandingPackFactory, subtitlesPackFactory, superSpeedPackFactory, urlTracksResolutionStatisticsManager, workingProject, options, licenseCheckers, tempFolderManager, removeBrandingPackAnalyticsCollectorProvider, advertisingGAnalyticsCollector, viewFactory, updateProgressStateAction, conversionTimeEstimator, isSuperSpeedPackEnabled, amplitudeAnalyticCollectorProvider, conversionRatioUpdater, additionalPaymentParameters)
        {
            _settings = settings;
            _workingProject = workingProject;
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            // Replaces the presets filled in by the base class with HTML5 preset view models built
            // from the settings' preset list.
            _presets.Clear();

            foreach (Preset preset in ((ConvertSettings)_settings).Presets)
            {
                _presets.Add(new HTML5PresetViewModel(preset));
            }
        }

        public override void ShowProperties()
        {
            // The remove-branding advertising event is sent each time the dialog opens while that
            // advertising is visible.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(ApplicationEvents.RemoveBrandingAdvertiseShow);

            _outputPropertiesCalc.Init();
            SettingsBase.RewriteExistenedFile = false;
            // The directory is remembered so it can be restored if the dialog leaves it empty.
            var directory = FormatSettings.OutputDirectory;
            // With one track, the file is named after that track. When tracks are joined, it takes
            // the join title. Otherwise the file name is left empty, and the preset's extension is
            // added in the first two cases.
            if (ConverterCommon.Models.Tracks.Track.Tracks.Count <= 1)
                FormatSettings.OutputFileName = ConverterCommon.Models.Tracks.Track.Tracks[0].Title + "." + ((ConvertSettings)_settings).Preset.FormatFile.Extension;
            else if (JoinSettings.Join)
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + ((ConvertSettings)_settings).Preset.FormatFile.Extension;
            else
                FormatSettings.OutputFileName = "";
            FormatSettings.CorrectnessFileSizeFactor = 1;

            // A new view is built for each call and owned by the main window. The setters above
            // reach it through _propertiesView while it is open.
            _propertiesView = new HTML5SettingsView {Owner = System.Windows.Application.Current.MainWindow};
            CalculateOutputFormatProperties();
            // While the dialog is open, the entries show only their directory. The loop after the
            // dialog closes restores full paths.
            foreach (var outputPath in OutputPathCollection)
            {
                outputPath.OnlyDirectoryShow = true;
            }
            // A stored index of -1 means no entry was chosen, so the first entry is selected.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            // Opens in selection mode. If the flag is already false, the guarded setter changes
            // nothing.
            OutputPathTextChangedManual = false;

            _propertiesView.DataContext = this;
            (_propertiesView as HTML5SettingsView).ShowDialog(_settings.Format);
            // ShowDialog is modal, so this cleanup runs only after the dialog closes. It stops any
            // pending property timer and cancels a running calculation.
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = directory;
            }


            CancelCalculationOutputFormatProperties();

            foreach (var outputPath in OutputPathCollection)
            {
                outputPath.OnlyDirectoryShow = false;
            }
        }

        protected override void CalculationOutputFormatPropertiesFinished()
        {
            // Copies the calculated properties text and then refreshes every size binding, because
            // each size depends on the new per-format values.
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;

            IsCalculatingFormatProperties = false;
            UpdateFileSizeValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
        }

        private void UpdateFileSizeValues()
        {
            // All of these properties multiply or divide inner values by the chosen-group count,
            // so each one is raised after UpdateValues.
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
            // The limit is applied inside the inner view model, then the two displayed size
            // strings are refreshed.
            OutputFileSizeViewModel.OkLimitFileSize();
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged("OutputFileSize");
        }

        protected override void StartProcess()
        {
            // The project is saved before validation, so it is saved even if the conversion does
            // not start.
            _workingProject.SaveProject(null);

            // With no preset chosen, a dialog is shown and the conversion stops.
            if (_settings.ChosenPresets.Count == 0)
            {
                DravotoDialog.Show("", "");
                return;
            }
            // Per-track audio and video formats are cleared before the base process starts, so
            // earlier choices on the tracks do not carry into this conversion.
            foreach (Track track in ConverterCommon.Models.Tracks.Track.Tracks)
            {
                track.OutputAudioFormat = null;
                track.OutputVideoFormat = null;
            }
            _settings.InitOutputDirectory();
            base.StartProcess();
        }

        protected override void Browse()
        {
            var fd = new FolderBrowserDialog {SelectedPath = FormatSettings.OutputDirectory, Description = QuavaLia.ChooseOutputFolder};

            if (fd.ShowDialog() == DialogResult.OK)
            {
                // if directory already exists -> select it
                for (int i = 0; i < OutputPathCollection.Count; i++)
                {
                    // Exact string comparison, so the same folder written differently is added as
                    // a new entry.
                    if (OutputPathCollection[i].Directory.Equals(fd.SelectedPath))
                    {
                        OutputPathSelectedIndex = i;
                        OnPropertyChanged("OutputPathSelectedIndex");
                        OnPropertyChanged("OutputPathCollection");
                        return;
                    }
                }
                // if new directory -> remove first if full
                if (OutputPathCollection.Count >= 5)
                {
                    OutputPathCollection.RemoveAt(0);
                }
                // add and select added
                OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, fd.SelectedPath));
                // The new entry shows only its directory, matching the other entries while the
                // dialog is open, and becomes the selection.
                OutputPathCollection[OutputPathCollection.Count - 1].OnlyDirectoryShow = true;
                OutputPathSelectedIndex = OutputPathCollection.Count - 1;
                OnPropertyChanged("OutputPathSelectedIndex");
                OnPropertyChanged("OutputPathCollection");
            }
            // Focus returns to the properties view whether the folder dialog was confirmed or
            // cancelled.
            _propertiesView.Focus();
        }
    }
}
