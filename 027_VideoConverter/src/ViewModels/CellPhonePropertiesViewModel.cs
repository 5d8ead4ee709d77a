/*
 * Backs the cell-phone output settings dialog on top of the shared cell-phone/HTML5 base. It
 * replaces the inherited preset list with CellPhonePresetViewModel wrappers and forwards all size
 * properties to OutputFileSizeViewModel. Preset creation and editing do nothing here.
 * ShowProperties derives the output file name from the tracks or the join settings and starts an
 * estimate. It then shows an HTML5SettingsView modally; after it closes, the method stops the
 * timer, restores an emptied output directory and cancels any pending calculation.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Common;
using Common.Presets;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using VideoConverter.Models;
using VideoConverter.Properties;
using VideoConverter.Tools;
using VideoConverter.Views;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace VideoConverter.ViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        private const string CurrentPhoneFrameRectString = "CurrentPhoneFrameRect";
        private const string CurrentPhoneNameString = "CurrentPhoneName";
        private const string DropOutChooseMobileShowString = "DropOutChooseMobileShow";
        private const string CurrentPhoneImgString = "CurrentPhoneImg";
        private const string EnabledBtnChooseModelString = "EnabledBtnChooseModel";
        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, Regedit regedit)
            : base(settings, manager, regedit)
        {
            // Two choices, in this order: one-pass encoding, then two-pass encoding.
            PassEncodingCollection = new System.Collections.ObjectModel.ObservableCollection<string>() { MiroVia.WndLbl1PassEncoding, MiroVia.WndLbl2PassEncoding };
            // The list is rebuilt from _settings.Presets in order, so a list index maps straight
            // to PresetIndex.
            _presets.Clear();
            foreach (Preset preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }
        #region overriden members
        public override string OutputFileSize
        {
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }
        /// <summary>
        /// Always false, so CellPhoneConversionParametersLabelVisibility, which mirrors it, is
        /// false too.
        /// </summary>
        public override bool ConversionParametersLabelVisibility
        {
            get
            {
                return false;
            }
            
        }
        /// <summary>
        /// Empty overrides, so the edit and create preset actions have no effect in this dialog.
        /// </summary>
        protected override void EditPreset()
        {
            return;
        }
        protected override void CreatePreset()
        {
            return;
        }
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
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            // Remembered so it can be restored if the directory is left empty when the dialog
            // closes.
            string dir = FormatSettings.OutputDirectory;
            // With zero or one track the first track's title is used, so at least one track must
            // exist. For example, title "clip" with extension "mp4" gives "clip.mp4".
            if (ConverterCommon.Models.Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = ConverterCommon.Models.Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                if (JoinSettings.Join)
                {
                    FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + _settings.Preset.FormatFile.Extension;
                } 
                else
                {
                    // Batch conversion without join leaves the single output name empty.
                    FormatSettings.OutputFileName = "";
                }
            }
            FormatSettings.CorrectnessFileSizeFactor = 1;
            _propertiesView = new HTML5SettingsView();
            _propertiesView.Owner = Application.Current.MainWindow;
            OnPropertyChanged(LimitSizeMarginString);
            CalculateOutputFormatProperties(true);
            // -1 means no stored path choice, which falls back to the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            // DataContext is set only after the estimate and the path index are in place, so the
            // first binding pass sees them.
            _propertiesView.DataContext = this;
            _propertiesView.ShowDialog();
            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = dir;
            }
            // Runs after ShowDialog returns, so no estimate keeps running once the dialog has
            // closed.
            CancelCalculationOutputFormatProperties();
        }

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
            get
            {
                return OutputFileSizeViewModel.EditedSizeInMBytes;
            }
            set
            {
                OutputFileSizeViewModel.EditedSizeInMBytes = value;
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
            }
        }

        public override int PresetIndex
        {
            get
            {
                return _settings.PresetIndex;
            }
            set
            {
                // -1 is what a list selector reports when it has no selection; it is ignored so
                // the stored preset is kept. A real index updates file names and labels, then
                // recalculates.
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
