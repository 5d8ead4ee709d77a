using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common;
using Common.Service;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using ConverterCommon.ViewModels;
using GAnalytics;
using Common.Presets;
using VideoConverter.Models;
using VideoConverter.Tools;
using VideoConverter.Views;
using ConvertSettings = ConverterCommon.Models.ConvertSettings.ConvertSettings;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Output settings for mobile phone presets; shares the HTML5 settings window and reads sizes
    /// from OutputFileSizeViewModel.
    /// </summary>
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        #region Const

        private const string CurrentPhoneFrameRectString = "CurrentPhoneFrameRect";
        private const string CurrentPhoneNameString = "CurrentPhoneName";
        private const string DropOutChooseMobileShowString = "DropOutChooseMobileShow";
        private const string CurrentPhoneImgString = "CurrentPhoneImg";
        private const string EnabledBtnChooseModelString = "EnabledBtnChooseModel";

        #endregion

        #region Constructors

        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, Regedit regedit,
                                            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider)
        {
            PassEncodingCollection = new ObservableCollection<string>
                {
                    MiroVia.WndLbl1PassEncoding,
                    MiroVia.WndLbl2PassEncoding,
                };

            // Replaces the base class's list with one phone view model per preset from the
            // settings.
            _presets.Clear();
            foreach (Preset preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }

        #endregion

        #region Properties

        public override string OutputFileSize
        {
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }        

        public override bool ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Phone presets cannot be edited or created from this dialog.
        /// </summary>
        protected override void EditPreset() { }
        protected override void CreatePreset() { }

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
            SalesPipelineCollectors.GetForRemoveBrandingSalesPipeline().Send(
                new RemoveBrandingEventHit("show_output_form"));

            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            string oldOutputDirectory = FormatSettings.OutputDirectory;

            // Reads the first track, so at least one track must exist here; zero tracks would
            // throw.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + '.' + _settings.Preset.FormatFile.Extension;
            }
            else if (JoinSettings.Join)
            {
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + '.' + _settings.Preset.FormatFile.Extension;
            }
            else
            {
                // For unjoined batches the file name stays empty, since each track gets its own
                // name.
                FormatSettings.OutputFileName = "";
            }

            FormatSettings.CorrectnessFileSizeFactor = 1;

            _propertiesView = new HTML5SettingsView
                {
                    Owner = Application.Current.MainWindow
                };

            OnPropertyChanged("LimitSizeMargin");

            CalculateOutputFormatProperties(true);

            // An unset output path index of -1 selects the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;            
            OutputPathTextChangedManual = false;            

            _propertiesView.DataContext = this;
            _propertiesView.ShowDialog();

            if (_outputFormatPropertiesTimer != null)
            {
                _outputFormatPropertiesTimer.Stop();
                _outputFormatPropertiesTimer = null;
            }

            // An output directory left empty in the dialog falls back to the one in use before it
            // opened.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = oldOutputDirectory;
            }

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
            get { return OutputFileSizeViewModel.EditedSizeInMBytes; }
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value; }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set { OutputFileSizeViewModel.SizeCollectionIndex = value; }
        }

        public override int PresetIndex
        {
            get { return _settings.PresetIndex; }

            set
            {
                // -1, sent when the list selection is cleared, is ignored so the current preset
                // stays.
                if (value == -1)
                    return;

                _settings.PresetIndex = value;
                OnPropertyChanged("PresetIndex");
                UpdateFilenames();
                UpdateFormatPropertiesLbl();
                CalculateOutputFormatProperties(true);
            }
        }
        #endregion
    }
}
