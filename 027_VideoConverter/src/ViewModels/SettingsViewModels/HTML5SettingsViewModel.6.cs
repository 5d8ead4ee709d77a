using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Presets;
using Common.Statistics;
using Common.Types;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.ViewModels;
using DravotoConverterCommon;
using GAnalytics.Parameters;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Models.Statistic;
using VideoConverter.Tools;
using VideoConverter.Views;
using Cursor = Common.Cursor;
using Cursors = System.Windows.Input.Cursors;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Settings dialog for HTML5 output, where one per-format target size is multiplied by the
    /// number of chosen formats.
    /// </summary>
    public class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        private const string MinSizeInMBytesString = "MinSizeInMBytes";
        private const string MaxSizeInMBytesString = "MaxSizeInMBytes";
        private const string LimitSizeRedString = "LimitSizeRed";
        private const string SizeInMBytesString = "SizeInMBytes";
        private const string OutputFileSizeString = "OutputFileSize";
        private const string EditedSizeInMBytesString = "EditedSizeInMBytes";

        private const string OutputPathCurrentString = "OutputPathCurrent";

        private DelegateCommand _okLimitFileSizeCommand;

        private readonly HTML5Settings _settings;

        #region Constructors and Destructors

        public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager, Regedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider)
        {
            _settings = settings;
            // The base constructor may have filled the list with generic presets; it is rebuilt
            // here so every entry is an HTML5PresetViewModel.
            _presets.Clear();
            foreach (Preset p in _settings.Presets)
            {
                _presets.Add(new HTML5PresetViewModel(p));
            }
        }

        #endregion

        #region Public Properties

        public ICommand OkLimitFileSizeCommand
        {
            get
            {
                if (_okLimitFileSizeCommand == null)
                    _okLimitFileSizeCommand = new DelegateCommand(OkLimitFileSize);
                return _okLimitFileSizeCommand;
            }
        }

        /// <summary>
        /// A value of -1 is ignored, so a combo box that briefly loses its selection never clears
        /// the stored preset.
        /// </summary>
        public override int PresetIndex
        {
            get
            {
                return _settings.PresetIndex;
            }
            set
            {
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties(true);
                }
            }
        }

        #region IPropertiesViewModel Members

        public override string Title
        {
            get
            {
                return string.Format(QuavaLia.WndTitleOutputParameters, "HTML5");
            }
        }

        #endregion

        #endregion

        #region Methods
        public override bool ConversionParametersLabelVisibility
        {
            get
            {
                return true;
            }
        }
        public bool HTML5ConversionParametersLabelVisibility
        {
            get
            {
                return ConversionParametersLabelVisibility;
            }
        }
        public bool CellPhoneConversionParametersLabelVisibility
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// output file size (Mb)
        /// </summary>
        public override string OutputFileSize
        {
            get
            {
                // Lower bound for the shown total, so it never reads "0 Mb"; with no formats
                // chosen the sum is 0 and this gives "1 Mb".
                var rate = 1L;
                var outputMBytes = OutputFileSizeViewModel.SizeInMBytes;
                var values = _settings.IsGroupChosen.Values.ToList();
                // Per-format size times the chosen-format count, for example 40 MB with three
                // formats chosen shows "120 Mb".
                return string.Format("{0} Mb", Math.Max(rate, outputMBytes * values.Sum(value => (value ? 1 : 0))));
            }
        }
        /// <summary>
        /// The user edits a total across all chosen formats, while the inner view model keeps a
        /// per-format value.
        /// </summary>
        public override long EditedSizeInMBytes
        {
            get
            {
                var editedSizeInMBytes = OutputFileSizeViewModel.EditedSizeInMBytes;
                var values = _settings.IsGroupChosen.Values.ToList();
                return editedSizeInMBytes * values.Sum(value1 => (value1 ? 1 : 0));
            }
            set
            {
                var values = _settings.IsGroupChosen.Values.ToList();
                // Integer division, so 100 MB over three formats stores 33 and reads back as 99.
                // With no format chosen the count is taken as 1.
                OutputFileSizeViewModel.EditedSizeInMBytes = value / Math.Max(1, values.Sum(value1 => (value1 ? 1 : 0)));
            }
        }

        /// <summary>
        /// The limits are scaled by the same chosen-format count as the edited size, so the user's
        /// total stays within the per-format range.
        /// </summary>
        public override long MaxSizeInMBytes
        {
            get
            {
                var maxSizeInMBytes = OutputFileSizeViewModel.MaxSizeInMBytes;
                var values = _settings.IsGroupChosen.Values.ToList();
                return maxSizeInMBytes * values.Sum(value => (value ? 1 : 0));
            }
        }

        public override long MinSizeInMBytes
        {
            get
            {
                var minSizeInMBytes = OutputFileSizeViewModel.MinSizeInMBytes;
                var values = _settings.IsGroupChosen.Values.ToList();
                return minSizeInMBytes * values.Sum(value => (value ? 1 : 0));
            }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set
            {
                OutputFileSizeViewModel.SizeCollectionIndex = value;
                // The edited total depends on the selected size entry, so bindings to it have to
                // be refreshed.
                OnPropertyChanged(EditedSizeInMBytesString);
            }
        }

        public string ThreeFormatsToolTip
        {
            get
            {
                // Several separate tracks yield several outputs per format, so the tooltip uses
                // the plural text.
                if (Track.Tracks.Count > 1 && !JoinSettings.Join)
                {
                    return MiroVia.WndToolTipHTML5Much;
                }
                return MiroVia.WndToolTipHTML5Single;
            }
        }

        public override string OutputPathCurrent
        {
            get
            {
                // When nothing has been typed, the selected list entry is shown instead.
                if (string.IsNullOrWhiteSpace(_outputPathcurrent))
                    return OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                return _outputPathcurrent;
            }
            set
            {
                // Clearing the box falls back to the selected entry and leaves manual mode.
                // Resetting DataContext forces every binding to re-read.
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
                    // A typed path that matches a stored entry selects that entry instead of
                    // setting the directory directly.
                    for (int i = 0; i < OutputPathCollection.Count; i++)
                    {
                        if (OutputPathCollection[i].Directory.Equals(value) && OutputPathSelectedIndex != i)
                        {
                            OutputPathSelectedIndex = i;
                            OnPropertyChanged("OutputPathSelectedIndex");
                            OnPropertyChanged("OutputPathCollection");
                            return;
                        }
                    }

                    // Path.GetFullPath throws on invalid or partial input while the user is
                    // typing; the directory is then left as it was.
                    try
                    {
                        FormatSettings.OutputDirectory = Path.GetFullPath(value);
                    }
                    catch { }
                }
                else
                {
                    FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;
                }

                OnPropertyChanged(OutputPathCurrentString);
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
                if (_outputPathTextChangedManual != value)
                {
                    _outputPathTextChangedManual = value;
                    // Manual mode shows only the folder, which the user can edit; leaving it shows
                    // the entry's display path.
                    if (value)
                    {
                        OutputPathCurrent =
                            Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath);
                    }
                    else
                    {
                        OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    }
                    OnPropertyChanged("OutputPathTextChangedManual");
                }
            }
        }
        /// <summary>
        /// Sets up the output name, shows the dialog modally, then stops any pending size
        /// calculation and restores state once it closes.
        /// </summary>
        public override void ShowProperties()
        {
            SalesPipelineCollectors.GetForRemoveBrandingSalesPipeline().Send(new RemoveBrandingEventHit("show_output_form"));
            _outputPropertiesCalc.Init();
            // Overwrite permission is reset each time the dialog opens.
            SettingsBase.RewriteExistenedFile = false;
            string path = FormatSettings.OutputDirectory;
            // One track, or joined tracks, gives a single known output name. Separate tracks get
            // an empty name so each can use its own.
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
            FormatSettings.CorrectnessFileSizeFactor = 1;
            _propertiesView = new HTML5SettingsView();

            _propertiesView.Owner = Application.Current.MainWindow;
            CalculateOutputFormatProperties(true);
            foreach (OutputPathViewModel pa in OutputPathCollection)
            {
                pa.OnlyDirectoryShow = true;
            }
            // -1 means no stored choice, so the first entry is used.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1
            ? 0
            : FormatSettings.OutputPathCurrentIndex;
            // Must run before DataContext is set; the setter rewrites OutputPathCurrent from the
            // current entry.
            OutputPathTextChangedManual = false;
            _propertiesView.DataContext = this;
            (_propertiesView as HTML5SettingsView).ShowDialog(_settings.Format);
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            // An empty directory after closing is put back to the value from before the dialog
            // opened.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = path;
            }
            CancelCalculationOutputFormatProperties();
            // Entries are shown as directories only while this dialog is open.
            foreach (OutputPathViewModel pa in OutputPathCollection)
            {
                pa.OnlyDirectoryShow = false;
            }
        }
        /// <summary>
        /// The size values depend on the new format properties, so they are refreshed only after
        /// the calculation ends.
        /// </summary>
        protected override void CalculationOutputFormatPropertiesFinished()
        {
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;
            IsCalculatingFormatProperties = false;
            UpdateFileSizeValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
        }
        private void UpdateFileSizeValues()
        {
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
            OutputFileSizeViewModel.OkLimitFileSize();
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged(OutputFileSizeString);
        }
        protected override void Browse()
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = FormatSettings.OutputDirectory;
            folderBrowserDialog.Description = QuavaLia.ChooseOutputFolder;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                for (int i = 0; i < OutputPathCollection.Count; i++)
                {
                    if (OutputPathCollection[i].Directory.Equals(folderBrowserDialog.SelectedPath))
                    {
                        OutputPathSelectedIndex = i;
                        OnPropertyChanged("OutputPathSelectedIndex");
                        OnPropertyChanged("OutputPathCollection");
                        return;
                    }
                }
                // At most five recent folders are kept; the oldest is dropped first.
                if (OutputPathCollection.Count >= 5)
                {
                    OutputPathCollection.RemoveAt(0);
                }
                OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, folderBrowserDialog.SelectedPath));
                OutputPathCollection[OutputPathCollection.Count - 1].OnlyDirectoryShow = true;
                OutputPathSelectedIndex = OutputPathCollection.Count - 1;
                OnPropertyChanged("OutputPathSelectedIndex");
                OnPropertyChanged("OutputPathCollection");
            }
            // The WinForms folder dialog does not return focus to the WPF window.
            this._propertiesView.Focus();
        }

        #endregion
    }
}
