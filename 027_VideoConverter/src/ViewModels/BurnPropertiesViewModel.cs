using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Analytics;
using Common;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Services;
using Monetization.Wizards;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Services;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Base of the DVD and Blu-ray dialogs: disc name, drive and destination, the disc size and menu lists, and the
    /// start of the burn with its progress.
    /// </summary>
    public abstract class BurnPropertiesViewModel : ConvertPropertiesViewModel
    {
        #region Constants

        protected const string DiscNameString = "DiscName";
        protected const string DiscQualityExplanationString = "DiscQualityExplanation";
        protected const string DiscQualityColorString = "DiscQualityColor";
        protected const string DiscQualityTitleString = "DiscQualityTitle";
        protected const string DVDCanNotWriteQualityVisibilityString = "DVDCanNotWriteQualityVisibility";
        protected const string DVDGoodQualityVisibilityString = "DVDGoodQualityVisibility";
        protected const string DVDBadQualityVisibilityString = "DVDBadQualityVisibility";
        protected const string DVDEconomQualityVisibilityString = "DVDEconomQualityVisibility";
        protected const string ClockImageString = "ClockImage";
        private const string DestinationTypeString = "DiscDestinationType";

        #endregion

        #region Fields

        private readonly DiscSettings _discSettings;
        private readonly IConversionProgressUiService _progressUiService;
        private readonly IRegedit _regedit;
        protected readonly IRemoveBrandingVisibilityProvider _removeBrandingVisibilityProvider;
        protected readonly INavigator _navigator;
        protected readonly IAnalytics _analytics;
        protected readonly ILicenseManager _goldPackLicenseManager;
        protected readonly IPrefixProvider _prefixProvider;

        private BurnActionEnum _destinationType;

        #endregion

        protected BurnPropertiesViewModel(DiscSettings settings, BurnManager manager, IConversionProgressUiService progressUiService, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            IOptions options, ITempFolderManager tempFolderManager, INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
            ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector, IPrefixProvider prefixProvider,
            ILicenseValidator megaPackLicenseValidator)
        {
            _discSettings = settings;
            _progressUiService = progressUiService;
            _regedit = regedit;
            _removeBrandingVisibilityProvider = removeBrandingVisibilityProvider;
            _navigator = navigator;
            _analytics = analytics;
            _goldPackLicenseManager = goldPackLicenseManager;
            _prefixProvider = prefixProvider;
            DiscLayers = new ObservableCollection<string>();
            Menus = new ObservableCollection<string>();
            _destinationType = (BurnActionEnum)regedit.GetValue(DestinationTypeString, (int)BurnActionEnum.Burn);
        }

        #region Lists and indexes

        public ObservableCollection<string> DiscLayers { get; private set; }

        public ObservableCollection<string> Menus { get; private set; }

        public virtual ObservableCollection<string> Aspects { get; protected set; }

        public virtual ObservableCollection<string> DVDSystems { get; set; }

        public abstract int DiscLayerIndex { get; set; }

        public virtual int MenuIndex { get; set; }

        public virtual int AspectIndex { get; set; }

        public virtual int DVDSystemIndex { get; set; }

        #endregion

        #region Labels

        public virtual string Bitrate => string.Empty;

        public virtual string DiscQualityExplanation => string.Empty;

        public virtual string TitleLabel => string.Empty;

        public virtual string MenuLabel => string.Empty;

        public virtual string DestinationLabel => string.Empty;

        public virtual bool IsDVD => false;

        public string Format => IsDVD ? "DVD" : "BD";

        public virtual bool IsCalculatingFormatProperties => false;

        #endregion

        #region Disc name, drive and destination

        public string DiscName
        {
            get { return _discSettings.DiscName; }
            set
            {
                _discSettings.DiscName = value;
                SetOutputFileName();
                OnPropertyChanged(DiscNameString);
            }
        }

        public List<string> Drives => _discSettings.Drives;

        public int DriveIndex
        {
            get { return _discSettings.DriveIndex; }
            set
            {
                _discSettings.DriveIndex = value;
                SetActionByDestinationType();
                OnPropertyChanged("DriveIndex");
            }
        }

        /// <summary>
        /// Burn to the drive, or save the disc folder or its image in the output directory (BurnActionEnum's order).
        /// </summary>
        public int DestinationIndex
        {
            get { return (int)_destinationType; }
            set
            {
                _destinationType = (BurnActionEnum)value;
                SetActionByDestinationType();
                OnPropertyChanged("DestinationIndex");
            }
        }

        public string OutputDirectory
        {
            get { return _discSettings.OutputDirectory; }
            set { _discSettings.OutputDirectory = value; }
        }

        protected void InitDrives()
        {
            _discSettings.FillDrives();
            OnPropertyChanged("Drives");
        }

        /// <summary>
        /// The chosen destination, except that burning without a drive saves the folder instead.
        /// </summary>
        protected void SetActionByDestinationType()
        {
            _discSettings.BurnAction = _destinationType == BurnActionEnum.Burn && (Drives == null || Drives.Count == 0)
                ? BurnActionEnum.SaveFolder
                : _destinationType;
            SetOutputFileName();
        }

        /// <summary>
        /// The disc folder, or its image (.iso), in the output directory is named after the disc; a disc without a name
        /// takes its format's name.
        /// </summary>
        private void SetOutputFileName()
        {
            if (string.IsNullOrWhiteSpace(_discSettings.DiscName))
                _discSettings.DiscName = Format;
            _discSettings.OutputFileName = _discSettings.DiscName + (_discSettings.BurnAction == BurnActionEnum.SaveISO ? ".iso" : string.Empty);
        }

        /// <summary>
        /// Burning needs no output directory; saving needs one that exists or can be made.
        /// </summary>
        protected bool CheckOutputPath()
        {
            if (_discSettings.BurnAction == BurnActionEnum.Burn)
                return true;
            try
            {
                Directory.CreateDirectory(_discSettings.OutputDirectory);
                return true;
            }
            catch (Exception)
            {
                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, _discSettings.OutputDirectory));
                return false;
            }
        }

        protected void WriteToRegistry()
        {
            lock (_regedit)
            {
                _regedit.Open(true);
                _regedit.SetValue(DestinationTypeString, (int)_destinationType);
                _regedit.Close();
            }
        }

        #endregion

        #region Start

        /// <summary>
        /// The burn has started: the monitor stays on, and the progress is shown.
        /// </summary>
        protected void StartProcessInternal()
        {
            try
            {
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {
            }
            _progressUiService.ShowProgress();
            ProgressClosed(null);
        }

        /// <summary>
        /// The progress was handed on: the dialog's choices are kept for the next time.
        /// </summary>
        protected void ProgressClosed(object sender)
        {
            WriteToRegistry();
        }

        #endregion
    }
}
