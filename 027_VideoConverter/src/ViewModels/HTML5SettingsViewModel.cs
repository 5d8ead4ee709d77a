/*
 * View model for the HTML5 output-settings dialog, working on an HTML5Settings object that it
 * shares with its base class. It rebuilds the preset list from those settings. It multiplies the
 * per-file size figures of OutputFileSizeViewModel by the number of chosen groups, so the dialog
 * shows a total. ShowProperties picks the output file name, opens HTML5SettingsView modally, and
 * then stops and cleans up the format-properties work. OutputPathCurrent and
 * OutputPathTextChangedManual set each other, and Browse adds folders to OutputPathCollection,
 * which it keeps at no more than five entries.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Presets;
using ConverterCommon.Models;
using ConverterCommon.ViewModels;
using VideoConverter.Models;
using VideoConverter.Views;

namespace VideoConverter.ViewModels
{
    public class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        #region Constants

        /// <summary>
        /// Property names passed to OnPropertyChanged; each must match the bound property's name
        /// exactly, or the view will not refresh.
        /// </summary>
        private const string MinSizeInMBytesString = "MinSizeInMBytes";
        private const string MaxSizeInMBytesString = "MaxSizeInMBytes";
        private const string LimitSizeRedString = "LimitSizeRed";
        private const string SizeInMBytesString = "SizeInMBytes";
        private const string OutputFileSizeString = "OutputFileSize";
        private const string EditedSizeInMBytesString = "EditedSizeInMBytes";
        private const string OutputPathCurrentString = "OutputPathCurrent";

        #endregion

        #region Fields

        private DelegateCommand _okLimitFileSizeCommand;
        /// <summary>
        /// Same object handed to the base constructor, kept here with its HTML5Settings type so
        /// IsGroupChosen, Presets, Preset and Format can be reached.
        /// </summary>
        private readonly HTML5Settings _settings;

        #endregion


        #region Public commands


        public ICommand OkLimitFileSizeCommand
        {
            // Created on the first get and reused after that.
            get { return _okLimitFileSizeCommand ?? (_okLimitFileSizeCommand = new DelegateCommand(OkLimitFileSize)); }
        }

        #endregion


        #region Properties

        public override int PresetIndex
        {
            get
            {
                return _settings.PresetIndex;
            }
            set
            {
                // A value of -1 is dropped: the stored preset stays as it was, and no
                // notification, label update or recalculation happens.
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
            // Inserts "HTML5" into the resource format string.
            get { return string.Format(QuavaLia.WndTitleOutputParameters, "HTML5"); }
        }

        public override bool ConversionParametersLabelVisibility
        {
            get { return true; }
        }

        public bool HTML5ConversionParametersLabelVisibility { get { return ConversionParametersLabelVisibility; } }

        public bool CellPhoneConversionParametersLabelVisibility { get { return false; } }
        
        public override string OutputFileSize
        {
            get
            {
                // Floor of 1, so the label never reads "0 Mb", for example when no group is
                // chosen.
                long minFileSize = 1;

                long sizeInMBytes = OutputFileSizeViewModel.SizeInMBytes;

                var droppedCountList = _settings.IsGroupChosen.Values.ToList();

                // Example: 20 MB per file with three groups set to true gives "60 Mb"; with none
                // set, 0 is raised to 1.
                long size = Math.Max(minFileSize, sizeInMBytes * droppedCountList.Sum(value => value ? 1 : 0));
                return string.Format("{0} Mb", size);
            }
        }

        public override long EditedSizeInMBytes
        {
            get
            {
                long sizeInMBytes = OutputFileSizeViewModel.EditedSizeInMBytes;

                var droppedCountList = _settings.IsGroupChosen.Values.ToList();

                // Unlike OutputFileSize, this returns 0 when no group is chosen.
                return sizeInMBytes * droppedCountList.Sum(value1 => value1 ? 1 : 0);
            }

            set
            {
                // Turns the total back into a per-file value; Math.Max avoids dividing by zero.
                // Integer division truncates: 100 with 3 groups stores 33, which reads back as 99.
                OutputFileSizeViewModel.EditedSizeInMBytes =
                    value / Math.Max(1, _settings.IsGroupChosen.Values.Sum(value1 => value1 ? 1 : 0));
            }
        }

        public override long MaxSizeInMBytes
        {
            get
            {
                long maxMBytesSize = OutputFileSizeViewModel.MaxSizeInMBytes;

                var droppedCountList = _settings.IsGroupChosen.Values.ToList();

                // Scaled by the chosen-group count in the same way as MinSizeInMBytes and
                // EditedSizeInMBytes.
                return maxMBytesSize * droppedCountList.Sum(value => value ? 1 : 0);
            }
        }

        public override long MinSizeInMBytes
        {
            get
            {
                long minMBytesSize = OutputFileSizeViewModel.MinSizeInMBytes;

                var droppedCountList = _settings.IsGroupChosen.Values.ToList();

                return minMBytesSize * droppedCountList.Sum(value => value ? 1 : 0);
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
                // The index changes what EditedSizeInMBytes returns, so that property is announced
                // so the view reads it again.
                OnPropertyChanged(EditedSizeInMBytesString);
            }
        }

        public string ThreeFormatsToolTip
        {
            get
            {
                // Several tracks that are not joined is the same case in which ShowProperties
                // leaves the output file name empty.
                if (Track.Tracks.Count > 1 && !JoinSettings.Join)
                {
                    return VideoConverter.MiroVia.WndToolTipHTML5Much;
                }

                return VideoConverter.MiroVia.WndToolTipHTML5Single;
            }
        }

        public override string OutputPathCurrent
        {
            get
            {
                // When nothing has been typed, shows the selected entry's DisplayFilePath.
                if (string.IsNullOrWhiteSpace(_outputPathcurrent))
                {
                    return OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                }

                return _outputPathcurrent;
            }

            set
            {
                // Blank input calls this setter again with the selected entry's path, which is not
                // blank. It then leaves manual mode and rebinds the view. Setting DataContext to
                // null and back to this makes every binding read its value again.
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
                    // If the typed text matches another entry's directory, that entry is selected
                    // and the method returns without changing FormatSettings.OutputDirectory.
                    for (int i = 0; i < OutputPathCollection.Count; ++i)
                    {
                        if (OutputPathCollection[i].Directory.Equals(value)
                            && OutputPathSelectedIndex != i)
                        {
                            OutputPathSelectedIndex = i;
                            OnPropertyChanged("OutputPathSelectedIndex");
                            OnPropertyChanged("OutputPathCollection");
                            return;
                        }
                    }

                    // Path.GetFullPath throws on text that is not a valid path; the exception is
                    // swallowed, so the previous OutputDirectory stays while the user types.
                    try
                    {
                        FormatSettings.OutputDirectory = Path.GetFullPath(value);
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    // In non-manual mode the directory always comes from the selected entry.
                    FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;
                }

                OnPropertyChanged(OutputPathCurrentString);

                // Assigning true here raises nothing, because the flag's setter does nothing when
                // the value is unchanged.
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
                // This equality check ends the mutual calls, since this setter assigns
                // OutputPathCurrent and the blank branch of that setter assigns this flag.
                if (_outputPathTextChangedManual != value)
                {
                    _outputPathTextChangedManual = value;

                    if (value)
                    {
                        // Manual mode starts from the directory of the selected entry's FilePath;
                        // leaving manual mode shows its DisplayFilePath again.
                        OutputPathCurrent = Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath);
                    }
                    else
                    {
                        OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
                    }

                    OnPropertyChanged("OutputPathTextChangedManual");
                }
            }
        }

        #endregion

        public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager, Regedit regedit)
            : base(settings, manager, regedit)
        {
            _settings = settings;

            // Empties the list the base constructor filled and rebuilds it with one
            // HTML5PresetViewModel for each preset in the settings.
            _presets.Clear();
            foreach (Preset preset in _settings.Presets)
            {
                _presets.Add(new HTML5PresetViewModel(preset));
            }
        }

        public override void ShowProperties()
        {
            // Prepares the output-properties calculator before any recalculation is requested.
            _outputPropertiesCalc.Init();
            SettingsBase.RewriteExistenedFile = false;

            // Saved so it can be put back if the dialog leaves the directory empty.
            string outputDir = FormatSettings.OutputDirectory;

            // A single track names the file after that track, and a join uses the join title.
            // Separate outputs leave the name empty.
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

            // The view is created before the calculation starts and before its DataContext is set.
            _propertiesView = new HTML5SettingsView { Owner = Application.Current.MainWindow };
            CalculateOutputFormatProperties(true);

            // While the dialog is open, path entries show only their directory; this is undone
            // after it closes.
            foreach (OutputPathViewModel path in OutputPathCollection)
            {
                path.OnlyDirectoryShow = true;
            }

            // A stored index of -1 is mapped to the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            // Leaves manual mode; this resets OutputPathCurrent only if manual mode was on before,
            // because of the flag's equality check.
            OutputPathTextChangedManual = false;
            // The ShowDialog call that follows blocks until the dialog closes; the cleanup below
            // runs only after that.
            _propertiesView.DataContext = this;
            (_propertiesView as HTML5SettingsView).ShowDialog(_settings.Format);

            // Stops the recalculation timer and drops it, so no tick can run after the dialog is
            // gone.
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }

            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = outputDir;
            }

            CancelCalculationOutputFormatProperties();

            // Puts back the full file-path display that was switched off before the dialog opened.
            foreach (OutputPathViewModel path in OutputPathCollection)
            {
                path.OnlyDirectoryShow = false;
            }
        }

        /// <summary>
        /// Runs when a calculation ends: it stores the result text, clears the busy flag and then
        /// refreshes the size values that depend on it.
        /// </summary>
        protected override void CalculationOutputFormatPropertiesFinished()
        {
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;

            IsCalculatingFormatProperties = false;
            UpdateFileSizeValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
        }

        /// <summary>
        /// Has OutputFileSizeViewModel recompute its per-file values, then announces every property
        /// that reads from them or is scaled from them.
        /// </summary>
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

        /// <summary>
        /// Handler behind OkLimitFileSizeCommand; after applying the limit, it announces only the
        /// two values that it changes.
        /// </summary>
        public void OkLimitFileSize()
        {
            OutputFileSizeViewModel.OkLimitFileSize();
            OnPropertyChanged(SizeInMBytesString);
            OnPropertyChanged(OutputFileSizeString);
        }

        protected override void Browse()
        {
            // Windows Forms folder picker that opens at the current output directory.
            var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = FormatSettings.OutputDirectory };
            dialog.Description = QuavaLia.ChooseOutputFolder;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A folder already in the list is selected instead of being added a second time.
                for (int i = 0; i < OutputPathCollection.Count; ++i)
                {
                    if (OutputPathCollection[i].Directory.Equals(dialog.SelectedPath))
                    {
                        OutputPathSelectedIndex = i;
                        OnPropertyChanged("OutputPathSelectedIndex");
                        OnPropertyChanged("OutputPathCollection");
                        return;
                    }
                }

                // Keeps the list at five entries by removing the oldest one first. Example: with 5
                // entries, one is removed and one added, so the new entry ends up at index 4.
                if (OutputPathCollection.Count >= 5)
                {
                    OutputPathCollection.RemoveAt(0);
                }


                OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, dialog.SelectedPath));
                // The new entry shows only its directory, like the other entries while the dialog
                // is open.
                OutputPathCollection[OutputPathCollection.Count - 1].OnlyDirectoryShow = true;

                OutputPathSelectedIndex = OutputPathCollection.Count - 1;
                OnPropertyChanged("OutputPathSelectedIndex");
                OnPropertyChanged("OutputPathCollection");
            }

            // Focus goes back to the settings view whether the picker was confirmed or cancelled.
            _propertiesView.Focus();
        }
    }
}
