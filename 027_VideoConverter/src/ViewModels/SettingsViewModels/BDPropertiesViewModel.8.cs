/*
 * Backs the Blu-ray output settings dialog and starts the Blu-ray burn from it. The constructor
 * hands the burn manager a reference back to this view model, creates an OutputBDPropertiesCalc
 * whose CalculationFinished event is handled here, and fills the disc-layer and menu choice lists.
 * ShowProperties refreshes drives and the output estimate, then shows BDPropertiesView modally
 * with the manager's burner handler attached only while it is open. StartProcess saves the
 * project, checks the output path and disc name, asks the manager to burn, and on success logs
 * statistics, closes the dialog and asks the mediator to show progress. The BDSettings object and
 * the current dialog reference are the state shared between these steps.
 */
using System;
using System.Windows;
using ConverterCommon.ViewModels;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models;
using ConverterCommon.Tools.Mediator;
using Common;
using ConverterCommon.Tools;
using ConverterCommon.Models.ConvertSettings;
using BDWriter;
using ConverterCommon.Models.RemoveBranding;
using Common.Features;
using Common.Statistics;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Blu-ray variant of BurnPropertiesViewModel; the disc-layer and menu combo indexes here are
    /// positions in the lists filled by the constructor.
    /// </summary>
    public class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IBusinessFeature videoBrandingNotificationFeature, IPackFactory goldPackFactory,
            IPackFactory removeBrandingPackFactory, IPackFactory subtitlesPackFactory,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            GAnalytics.Common.IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider,
            AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector,
            WorkingProject workingProject, IOptions options,
            ILicenseCheckers licenseCheckers, ITempFolderManager tempFolderManager)
            : base(cProp, manager, regedit, removeBrandingVisibilityProvider, videoBrandingNotificationFeature, removeBrandingPackFactory, urlTracksResolutionStatisticsManager, removeBrandingPackAnalyticsCollectorProvider, options, licenseCheckers, tempFolderManager)
        {
            _settings = cProp;
            _manager = manager;
            // Gives the manager a back-reference to this view model; it is set before the
            // calculator exists, so the manager can reach it from construction onward.
            _manager.ConvertPropertiesViewModel = this;

            // The calculator is built from the settings and the track list as they are now;
            // CalculateOutputBDProperties reruns it whenever disc size or dialog state changes.
            _outputBDPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            _outputBDPropertiesCalc.CalculationFinished += new OutputPropertiesCalcBase.CalculationFinishedHandler(CalculationOutputBDPropertiesFinished);

            _goldPackFactory = goldPackFactory;
            _subtitlesPackFactory = subtitlesPackFactory;
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            _advertisingGAnalyticsCollector = advertisingGAnalyticsCollector;
            _workingProject = workingProject;
            _options = options;
            _licenseCheckers = licenseCheckers;
            _tempFolderManager = tempFolderManager;

            // List order must match DiscLayerIndex: position 0 is the 25 GB single layer and
            // position 1 is the 50 GB dual layer.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // List order must match MenuIndex: 0 is Motion, 1 is Text and 2 is No menu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        /// <summary>
        /// Closes the dialog with a false result and clears its DataContext so its bindings release
        /// this view model. Nulling the field keeps StartProcess and GetView from reaching a closed
        /// window.
        /// </summary>
        protected override void Cancel()
        {
            if (_bdProperties != null)
            {
                _bdProperties.DialogResult = false;
                _bdProperties.DataContext = null;
                _bdProperties = null;
            }
        }

        /// <summary>
        /// The MiroVia template is filled with "BD" and a fixed capacity suffix is appended. The
        /// resulting text is only used as a list label.
        /// </summary>
        private static readonly string BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";

        private static readonly string DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";

        /// <summary>
        /// Maps the stored disc size to a combo index. Any size other than dual layer reads as 0,
        /// the standard disc.
        /// </summary>
        public override int DiscLayerIndex
        {
            get
            {
                switch (_settings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        return 0;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        return 1;
                    default:
                        return 0;
                }
            }
            set
            {
                // The output estimate is recalculated only when the size really changes. Indexes
                // other than 0 and 1 leave the settings untouched, but the quality notifications
                // below are still raised.
                switch (value)
                {
                    case 0:
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDStandard)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDStandard;
                            CalculateOutputBDProperties();
                        }
                        break;
                    case 1:
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDDoubleLayer)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                            CalculateOutputBDProperties();
                        }
                        break;
                }
                // Raised on every set, even when nothing changed, so the quality text, color,
                // title and clock image always reflect the current size.
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
        }

        /// <summary>
        /// Unknown menu types read as index 0, and unknown indexes are ignored on set. The setter
        /// raises no PropertyChanged and does not recalculate output properties.
        /// </summary>
        public int MenuIndex
        {
            get
            {
                switch (_settings.MenuType)
                {
                    case BDMenuType.Motion:
                        return 0;
                    case BDMenuType.Text:
                        return 1;
                    case BDMenuType.No:
                        return 2;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (value)
                {
                    case 0:
                        _settings.MenuType = BDMenuType.Motion;
                        break;
                    case 1:
                        _settings.MenuType = BDMenuType.Text;
                        break;
                    case 2:
                        _settings.MenuType = BDMenuType.No;
                        break;
                }
            }
        }

        public string BDVideoProps
        {
            get
            {
                return _outputBDPropertiesCalc.VideoProperties;
            }
        }

        public string BDAudioProps
        {
            get
            {
                return _outputBDPropertiesCalc.AudioProperties;
            }
        }

        /// <summary>
        /// True only for exactly one track, so an empty track list counts as batch.
        /// </summary>
        public bool BDSingleFile
        {
            get
            {
                return Track.Tracks.Count == 1;
            }
        }

        public bool BDBatchFiles
        {
            get
            {
                return !BDSingleFile;
            }
        }

        /// <summary>
        /// While the estimate is still being calculated, the estimation text is shown instead of a
        /// quality verdict. CanNotWrite reports that the content is too long for the disc. Any
        /// unlisted quality value gives an empty string.
        /// </summary>
        public override string DiscQualityExplanation
        {
            get
            {
                if (IsCalculatingFormatProperties)
                {
                    return MiroVia.WndLblBDQualityExtimationExplanation;
                }

                switch (_settings.DiscQuality)
                {
                    case DiscSettings.DiscQualities.Good:
                        return MiroVia.BDOutputQualityExplanationGood;
                    case DiscSettings.DiscQualities.Econom:
                        return MiroVia.BDOutputQualityExplanationStandard;
                    case DiscSettings.DiscQualities.Bad:
                        return MiroVia.BDOutputQualityExplanationLow;
                    case DiscSettings.DiscQualities.CanNotWrite:
                        return Common.QuavaLia.BDTooLong;
                }
                return string.Empty;
            }
        }

        public override string WindowTitle
        {
            get
            {
                return string.Format(Common.QuavaLia.WndTitleOutputParameters, "Blu-ray");
            }
        }

        public override string TitleLabel
        {
            get
            {
                return string.Format(MiroVia.WndLblDVDTitle, "Blu-ray");
            }
        }

        public override string MenuLabel
        {
            get
            {
                return string.Format(MiroVia.WndLblDVDMenuType, "Blu-ray");
            }
        }

        public override string DestinationLabel
        {
            get
            {
                return string.Format(MiroVia.WndLblChooseDVDAction, "Blu-ray");
            }
        }

        public override bool IsDVD
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The steps must run in this order. The project is saved before the path check, so it is
        /// saved even when the burn is refused. The disc name is sanitized and the disc formats are
        /// updated before Burn reads them. A failed Burn deletes the temp folder and returns,
        /// leaving the dialog open.
        /// </summary>
        protected override void StartProcess()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(GAnalytics.Common.ApplicationEvents.BrandingClickMakeBRAfterFocus);
            _workingProject.SaveProject();
            if (!CheckOutputPath())
            {
                return;
            }
            // Records whether the estimate was still running when burning started;
            // CalculationOutputBDPropertiesFinished clears this flag later.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;
            var discName = _settings.DiscName;

            // The name is passed by ref and written back to the settings only when unwanted
            // symbols were found and removed.
            if (ConverterBase.ContainsUnwantedSymbols(ref discName))
            {
                _settings.DiscName = discName;
            }

            _settings.UpdateDiscFormats();
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            // The task type is built from the first track, so this line expects at least one track
            // after a successful Burn.
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();

            // Closes the dialog as accepted. The reference is dropped but DataContext is kept,
            // unlike in Cancel.
            if (_bdProperties != null)
            {
                _bdProperties.DialogResult = true;
                _bdProperties = null;
            }
            
            // Any failure to keep the monitor awake is swallowed, so it never stops the progress
            // view from opening.
            try
            {
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {
            }
            
            // Progress is shown through the mediator with the manager and pack factories.
            // ProgressClosed then runs with a null sender.
            Mediator.Instance.NotifyColleagues(ViewModelMessage.ShowProgress, new ShowProgressArgs(_manager, _goldPackFactory, _subtitlesPackFactory, _options, _licenseCheckers, _advertisingGAnalyticsCollector));
            ProgressClosed(null, _options);
        }

        /// <summary>
        /// Prepares a fresh dialog on each call. RewriteExistenedFile is reset so overwriting must
        /// be chosen again.
        /// </summary>
        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(GAnalytics.Common.ApplicationEvents.BrandingOctoberClickMakeBR);

            SettingsBase.RewriteExistenedFile = false;
            InitDrives();
            SetActionByDestinationType();
            // Assigns the property to itself so its setter runs again against the drive list that
            // InitDrives just rebuilt.
            DriveIndex = DriveIndex;
            CalculateOutputBDProperties();
            _bdProperties = new BDPropertiesView {Owner = MainView._MainView, DataContext = this};
            // The burner handler is attached only while the modal dialog is open; it is removed
            // after ShowDialog returns, whatever the result.
            _manager.AddHandlerBurner();
            // A false result covers Cancel and closing the window. In that case the pending
            // format-properties timer is stopped and dropped.
            if (_bdProperties.ShowDialog() == false)
            {
                if (_outputFormatPropertiesTimer != null)
                {
                    _outputFormatPropertiesTimer.Stop();
                    _outputFormatPropertiesTimer = null;
                }
            }
            _manager.RemoveHandlerBurner();
        }

        /// <summary>
        /// When the calculator reports new values, only the displayed properties are refreshed
        /// here, and OutputProperties is written later by the CalculationFinished handler. When
        /// nothing changed, the handler is called directly, so the settings and the calculating
        /// flag are updated at once.
        /// </summary>
        public void CalculateOutputBDProperties()
        {
            bool isNewValuesOfProperties;
            _outputBDPropertiesCalc.CalculateProperties(out isNewValuesOfProperties);
            if (isNewValuesOfProperties)
            {
                OnPropertyChanged("BDVideoProps");
                OnPropertyChanged("BDAudioProps");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
            else
            {
                CalculationOutputBDPropertiesFinished();
            }
        }

        /// <summary>
        /// Stores the calculator's summary string in the settings, refreshes every dependent
        /// binding including IsCalculatingFormatProperties, and clears the flag that StartProcess
        /// set.
        /// </summary>
        private void CalculationOutputBDPropertiesFinished()
        {
            _settings.OutputProperties = _outputBDPropertiesCalc.PropertiesString;
            OnPropertyChanged("DiscQualityColor");
            OnPropertyChanged("DiscQualityExplanation");
            OnPropertyChanged("DiscQualityTitle");
            OnPropertyChanged("ClockImage");
            OnPropertyChanged("IsCalculatingFormatProperties");
            OnPropertyChanged("BDVideoProps");
            OnPropertyChanged("BDAudioProps");
            _settings.IsCalculatingConvertSettings = false;
        }

        private void CancelCalculationBDProperties()
        {
            _outputBDPropertiesCalc.CancelCalculation();
        }

        /// <summary>
        /// Settings are written to the registry before base disposal.
        /// </summary>
        public void Dispose()
        {
            WriteToRegistry();
            base.Dispose();
        }

        /// <summary>
        /// Returns the open dialog, or null once Cancel or a successful StartProcess has dropped
        /// it.
        /// </summary>
        protected override Window GetView()
        {
            return _bdProperties;
        }
    }
}
