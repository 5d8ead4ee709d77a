using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.OutputFileSizeViewModel;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using GAnalytics;
using Monetization.Wizards;
using VideoConverter.Commands;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Base of the dialogs of a file format: the preset, the output folder and file name, the output's properties
    /// and size, and the start of the conversion with its progress window.
    /// </summary>
    public abstract class VideoFormatPropertiesViewModel : ConvertPropertiesViewModel
    {
        #region Constants

        protected const string LimitSizeRedString = "LimitSizeRed";
        protected const string SizeInMBytesString = "SizeInMBytes";

        #endregion

        #region Fields

        protected FormatSettings _settings;
        protected readonly ConvertManager _manager;
        protected readonly IConversionProgressUiService _progressViewModel;
        protected readonly IRemoveBrandingVisibilityProvider _removeBrandingVisibilityProvider;
        protected WorkingProject _workingProject;
        protected readonly IOptions _options;
        protected readonly ITempFolderManager _tempFolderManager;
        protected readonly INavigator _navigator;
        protected readonly IAnalytics _analytics;
        protected readonly ObservableCollection<PresetViewModel> _presets = new ObservableCollection<PresetViewModel>();
        protected OutputPropertiesCalc _outputPropertiesCalc;
        protected readonly OutputFileSizeViewModel _outputFileSizeViewModel;
        protected string _outputPathcurrent;
        protected bool _outputPathTextChangedManual;

        private ICommand _browseCommand;
        private int _outputPathSelectedIndex;

        #endregion

        protected VideoFormatPropertiesViewModel(FormatSettings settings, ConvertManager manager, IConversionProgressUiService progressViewModel,
            IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetAnalyticsCollector,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options,
            ITempFolderManager tempFolderManager, IConversionTimeEstimator conversionTimeEstimator, INavigator navigator, IAnalytics analytics,
            ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector,
            IPrefixProvider prefixProvider = null, ILicenseValidator megaPackLicenseValidator = null)
        {
            _settings = settings;
            _manager = manager;
            _progressViewModel = progressViewModel;
            _removeBrandingVisibilityProvider = removeBrandingVisibilityProvider;
            _workingProject = workingProject;
            _options = options;
            _tempFolderManager = tempFolderManager;
            _navigator = navigator;
            _analytics = analytics;
            foreach (var preset in settings.Presets)
                _presets.Add(new VideoPresetViewModel(preset));
            _outputPropertiesCalc = new OutputPropertiesCalc(settings, Track.Tracks, options, new SizeEstimator());
            _outputPropertiesCalc.CalculationFinished += CalculationOutputFormatPropertiesFinished;
            _outputFileSizeViewModel = new OutputFileSizeViewModel(() => _outputPropertiesCalc);
        }

        #region Properties

        public ICommand BrowseCommand
        {
            get { return _browseCommand ?? (_browseCommand = new DelegateCommand(Browse)); }
        }

        public string Format
        {
            get { return _settings.Format; }
        }

        public virtual string Title
        {
            get { return string.Format(QuavaLia.WndTitleOutputParameters, Format); }
        }

        public override string WindowTitle
        {
            get { return Title; }
        }

        public ObservableCollection<PresetViewModel> Presets
        {
            get { return _presets; }
        }

        public virtual int PresetIndex
        {
            get { return _settings.PresetIndex; }
            set
            {
                if (value == -1)
                    return;
                _settings.PresetIndex = value;
                OnPropertyChanged("PresetIndex");
                UpdateFilenames();
                UpdateFormatPropertiesLbl();
                CalculateOutputFormatProperties(true);
            }
        }

        public ObservableCollection<string> PassEncodingCollection { get; set; }

        public OutputFileSizeViewModel OutputFileSizeViewModel
        {
            get { return _outputFileSizeViewModel; }
        }

        public virtual string OutputFileSize
        {
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }

        public long SizeInMBytes
        {
            get { return OutputFileSizeViewModel.SizeInMBytes; }
        }

        public bool LimitSizeRed
        {
            get { return OutputFileSizeViewModel.LimitSizeRed; }
        }

        public virtual long MaxSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MaxSizeInMBytes; }
        }

        public virtual long MinSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MinSizeInMBytes; }
        }

        public virtual long EditedSizeInMBytes
        {
            get { return OutputFileSizeViewModel.EditedSizeInMBytes; }
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value; }
        }

        public virtual int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set { OutputFileSizeViewModel.SizeCollectionIndex = value; }
        }

        public virtual bool ConversionParametersLabelVisibility
        {
            get { return true; }
        }

        public string OutputFormatProperties { get; set; }

        public bool IsCalculatingFormatProperties { get; set; }

        public virtual bool IsRemoveBrandingVisible
        {
            get { return _removeBrandingVisibilityProvider.IsNeedToShow; }
        }

        public string JoinDuration
        {
            get { return TimeSpanToStringConverter.Convert(SettingsBase.JoinDuration, false); }
        }

        public ObservableCollection<OutputPathViewModel> OutputPathCollection
        {
            get { return FormatSettings.OutputPathCollection; }
        }

        /// <summary>
        /// The chosen recent folder: the output goes there.
        /// </summary>
        public int OutputPathSelectedIndex
        {
            get { return _outputPathSelectedIndex; }
            set
            {
                _outputPathSelectedIndex = value;
                if (value < 0 || value >= OutputPathCollection.Count)
                    return;
                FormatSettings.OutputPathCurrentIndex = value;
                FormatSettings.OutputDirectory = OutputPathCollection[value].Directory;
                _outputPathcurrent = null;
                OnPropertyChanged("OutputPathSelectedIndex");
                UpdateFilenames();
            }
        }

        /// <summary>
        /// The chosen folder's path, or the folder the user typed (manual mode).
        /// </summary>
        public virtual string OutputPathCurrent
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_outputPathcurrent) || OutputPathSelectedIndex >= OutputPathCollection.Count)
                    return _outputPathcurrent;
                return OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
            }
            set
            {
                _outputPathcurrent = value;
                if (OutputPathTextChangedManual && !string.IsNullOrWhiteSpace(value))
                    FormatSettings.OutputDirectory = value;
                OnPropertyChanged("OutputPathCurrent");
            }
        }

        public virtual bool OutputPathTextChangedManual
        {
            get { return _outputPathTextChangedManual; }
            set
            {
                _outputPathTextChangedManual = value;
                OnPropertyChanged("OutputPathTextChangedManual");
            }
        }

        #endregion

        #region Dialog

        /// <summary>
        /// Shows the dialog: the outputs are calculated while it is open.
        /// </summary>
        public override void ShowProperties()
        {
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            FormatSettings.OutputFileName = (JoinSettings.Join ? JoinSettings.Instance.Title : Track.Tracks.LastOrDefault()?.Title) + "." + _settings.Preset.FormatFile.Extension;
            FormatSettings.CorrectnessFileSizeFactor = 1;
            CalculateOutputFormatProperties(true);
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            _navigator.NavigateTo(this);
            CancelCalculationOutputFormatProperties();
        }

        /// <summary>
        /// Saves the session, starts the conversion with the chosen settings and shows its progress; the dialog stays open when it can't start.
        /// </summary>
        protected override void StartProcess()
        {
            _workingProject.SafeSaveProject(null);
            if (URLPlayListTrack.PutVideosInPlace(Track.Tracks))
                _analytics.HandleEvent(new FvcStartPlaylistDownloadEvent());
            if (!_manager.Convert())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            Cancel();
            _progressViewModel.ShowProgress();
        }

        protected override void Cancel()
        {
            _navigator.Close(this);
        }

        protected virtual void EditPresetInternal()
        {
        }

        protected virtual void CreatePresetInternal()
        {
        }

        /// <summary>
        /// A folder chosen in the folder dialog becomes the chosen recent folder (five are kept).
        /// </summary>
        protected virtual void Browse()
        {
            var browseDialog = new FolderBrowserDialog { SelectedPath = FormatSettings.OutputDirectory, Description = QuavaLia.ChooseOutputFolder };
            if (browseDialog.ShowDialog() != DialogResult.OK)
                return;
            for (int i = 0; i < OutputPathCollection.Count; i++)
            {
                if (OutputPathCollection[i].Directory.Equals(browseDialog.SelectedPath))
                {
                    OutputPathSelectedIndex = i;
                    return;
                }
            }
            if (OutputPathCollection.Count >= 5)
                OutputPathCollection.RemoveAt(0);
            OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, browseDialog.SelectedPath));
            OutputPathSelectedIndex = OutputPathCollection.Count - 1;
        }

        #endregion

        #region Output properties

        protected void InitCalculationOutputFormatProperties()
        {
            _outputPropertiesCalc.Init();
        }

        protected void CalculateOutputFormatProperties(bool setTrackFormats)
        {
            IsCalculatingFormatProperties = true;
            OnPropertyChanged("IsCalculatingFormatProperties");
            bool fileSizeWasChanged = false;
            _outputPropertiesCalc.CalculateProperties(setTrackFormats, ref fileSizeWasChanged);
        }

        protected void CancelCalculationOutputFormatProperties()
        {
            _outputPropertiesCalc.CancelCalculation();
        }

        protected virtual void CalculationOutputFormatPropertiesFinished()
        {
            OutputFormatProperties = _outputPropertiesCalc.PropertiesString;
            IsCalculatingFormatProperties = false;
            _outputFileSizeViewModel.UpdateValues();
            OnPropertyChanged("IsCalculatingFormatProperties");
            OnPropertyChanged("OutputFormatProperties");
            OnPropertyChanged("OutputFileSize");
            OnPropertyChanged("MaxSizeInMBytes");
            OnPropertyChanged("EditedSizeInMBytes");
        }

        /// <summary>
        /// The output file takes the chosen preset's extension; the recent folders show it.
        /// </summary>
        protected void UpdateFilenames()
        {
            if (!string.IsNullOrEmpty(FormatSettings.OutputFileName))
                FormatSettings.OutputFileName = Path.ChangeExtension(FormatSettings.OutputFileName, _settings.Preset.FormatFile.Extension);
            foreach (OutputPathViewModel path in OutputPathCollection)
                path.FileName = FormatSettings.OutputFileName;
            OnPropertyChanged("OutputPathCurrent");
        }

        protected void UpdateFormatPropertiesLbl()
        {
            OnPropertyChanged("OutputFormatProperties");
        }

        #endregion
    }
}
