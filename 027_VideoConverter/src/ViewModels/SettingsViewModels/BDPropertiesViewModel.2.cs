/*
 * Drives the Blu-ray output settings dialog and the start of a Blu-ray burn. The constructor fills
 * the disc-layer and menu lists whose positions match the DiscLayerIndex and MenuIndex mappings,
 * and subscribes to the output-properties calculator. ShowProperties prepares drives and a first
 * property calculation, then opens the modal view. Disc size changes start new calculations, and
 * CalculationOutputBDPropertiesFinished copies the result into the settings and refreshes the
 * bound labels. StartProcess closes the view with a true result, runs the burn and hands control
 * to a progress view; Cancel closes it with a false result.
 */
using System;
using System.Linq;
using ConverterCommon;
using ConverterCommon.Appearance;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using GAnalytics;
using Monetization.Wizards;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;
using Common.Statistics;
using Common.DravotoDialogs;
using ConverterCommon.Tools.ObservableProperty;
using Common.Models.Packs;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionRatio;
using Common.Presets;
using VideoConverter.Tools.LicenseManagers;
using ConverterCommon.ViewModels.ConversionEstimation;
using VideoConverter.ViewModels.SuperSpeedPack;
using ConverterCommon.Models.ConversionEstimation;
using VideoConverter.Models.Application;
using Common.Tools;
using Common.Analytics;
using GAnalytics.Common;
using Common.Logger;
using Common.DravotoDialogs.Decorator;
using Common;
using Random = System.Random;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel: BurnPropertiesViewModel
    {
        #region Init

        /// <summary>
        /// Builds the two disc-size captions once per type by formatting the layer templates with
        /// "BD" and adding the capacity, for example " (25 GB)" for the standard disc.
        /// </summary>
        static BDPropertiesViewModel()
        {
            BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
            DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";
        }

        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IRegedit regedit, 
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IPackFactoriesProvider packFactoriesProvider,
            Action<SubtitlesPackPurchaseFormSource> installSubtitlesPackAction, Action installSuperSpeedPackAction,
            IGoldPackSellingWizardFactory goldPackSellingWizardFactory, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider, AdvertisingGAnalyticsCollector advertisingGAnalyticsCollector, WorkingProject workingProject,
            IOptions options, ILicenseManagers licenseManagers, ITempFolderManager tempFolderManager, ProgressViewFactory viewFactory,
            Action updateProgressStateAction, bool isSuperSpeedPackEnabled, IAnalyticsCollectorProvider amplitudeAnalyticCollectorProvider, IConversionRatioUpdater conversionRatioUpdater,
            IPaymentParametersBuilder paymentParametersBuilder, string country, string applicationShortName)
            : base(cProp, manager, regedit, removeBrandingVisibilityProvider, packFactoriesProvider.RemoveBrandingPackFactory,
                   urlTracksResolutionStatisticsManager, removeBrandingPackAnalyticsCollectorProvider, options, licenseManagers, tempFolderManager)
        {
            // The settings object and manager are stored before the calculator is created, because
            // the calculator is built from _settings and the manager is pointed back at this view
            // model.
            _settings = cProp;
            _manager = manager;
            _installSubtitlesPackAction = installSubtitlesPackAction;
            _installSuperSpeedPackAction = installSuperSpeedPackAction;
            _goldPackSellingWizardFactory = goldPackSellingWizardFactory;
            // Registers this view model as the manager's current properties view model so the
            // manager can reach it during the burn.
            _manager.ConvertPropertiesViewModel = this;
            _outputBDPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            // Completed calculations come back through this handler, which stores the result
            // string in the settings and refreshes the quality and property labels.
            _outputBDPropertiesCalc.CalculationFinished += CalculationOutputBDPropertiesFinished;
            _superSpeedPackFactory = packFactoriesProvider.SuperSpeedPackFactory;
            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            _advertisingGAnalyticsCollector = advertisingGAnalyticsCollector;
            _workingProject = workingProject;
            _options = options;
            _licenseManagers = licenseManagers;
            _tempFolderManager = tempFolderManager;
            _viewFactory = viewFactory;
            _updateProgressStateAction = updateProgressStateAction;
            _isSuperSpeedPackEnabled = isSuperSpeedPackEnabled;
            _amplitudeAnalyticCollectorProvider = amplitudeAnalyticCollectorProvider;
            _conversionRatioUpdater = conversionRatioUpdater;
            _paymentParametersBuilder = paymentParametersBuilder;
            _country = country;
            _applicationShortName = applicationShortName;
            // The order matters: position 0 must be the standard disc and position 1 the
            // double-layer disc, because DiscLayerIndex maps indexes to sizes in that order.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // Added in the order motion, text, none, which matches indexes 0, 1 and 2 in
            // MenuIndex.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        #endregion 

        #region Methods

        protected override void Cancel()
        {
            // Does nothing when no dialog is open; otherwise it closes the dialog with a false
            // result and detaches it so GetView returns null.
            if (_bdProperties != null)
            {
                _bdProperties.DialogResult = false;
                _bdProperties.DataContext = null;
                _bdProperties = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Maps the disc size to a list position: standard is 0, double layer is 1, and any other
        /// size also reads as 0.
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
            // A recalculation starts only when the size actually changes, so picking the current
            // layer again does no work. Values other than 0 or 1 leave the size unchanged, but the
            // quality and clock notifications are still raised.
            set
            {
                switch (value)
                {
                    case 0:
                        {
                            if (_settings.DiscSize != DiscSettings.DiscSizes.BDStandard)
                            {
                                _settings.DiscSize = DiscSettings.DiscSizes.BDStandard;
                                CalculateOutputBDProperties();
                            }
                        }
                        break;
                    case 1:
                        {
                            if (_settings.DiscSize != DiscSettings.DiscSizes.BDDoubleLayer)
                            {
                                _settings.DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                                CalculateOutputBDProperties();
                            }
                        }
                        break;
                }
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
        }

        /// <summary>
        /// Maps the menu type to a list position: motion is 0, text is 1, no menu is 2, and any
        /// other type reads as 0. The setter ignores values outside 0 to 2 and raises no change
        /// notification.
        /// </summary>
        public int MenuIndex
        {
            get
            {
                switch (_settings.MenuType)
                {
                    case BDWriter.BDMenuType.motion:
                        return 0;
                    case BDWriter.BDMenuType.textself:
                        return 1;
                    case BDWriter.BDMenuType.textno:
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
                        {
                            _settings.MenuType = BDWriter.BDMenuType.motion;
                        }
                        break;
                    case 1:
                        {
                            _settings.MenuType = BDWriter.BDMenuType.textself;
                        }
                        break;
                    case 2:
                        {
                            _settings.MenuType = BDWriter.BDMenuType.textno;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the calculator's current text. It is refreshed through change notifications when
        /// a calculation starts or finishes.
        /// </summary>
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
        /// True only for exactly one track, so with zero tracks BDBatchFiles is true.
        /// </summary>
        public bool BDSingleFile
        {
            get { return Track.Tracks.Count == 1; }
        }

        public bool BDBatchFiles
        {
            get { return !BDSingleFile; }
        }

        /// <summary>
        /// While a calculation is running, the estimation message replaces the quality text.
        /// Afterwards the text depends on the stored quality, and CanNotWrite gives the too-long
        /// message.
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
                        return QuavaLia.BDTooLong;
                    default:
                        // Any quality not listed above gives an empty explanation.
                        return string.Empty;
                }
            }
        }

        public override string WindowTitle
        {
            get
            {
                return string.Format(QuavaLia.WndTitleOutputParameters, "Blu-ray");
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

        /// <summary>
        /// Always false here, which marks this dialog as the Blu-ray one rather than the DVD one.
        /// </summary>
        public override bool IsDVD
        {
            get
            {
                return false;
            }
        }

        #endregion 

        #region Methods

        /// <summary>
        /// Steps that can abort (the output path check and the burn) run before any statistics are
        /// logged or the dialog is closed. A failed start therefore leaves the dialog open and logs
        /// nothing.
        /// </summary>
        protected override void StartProcess()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {                
                 _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(ApplicationEvents.DisplayNagScreenOnConvert);
            }
            // The project is saved before the output path is checked, so it is saved even when the
            // start is refused.
            _workingProject.SafeSaveProject();
            if (!CheckOutputPath())
            {
                return;
            }
            // Passes on whether the format properties are still being calculated, so the burn
            // settings know the estimate may be unfinished.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;
            string replacedName = _settings.DiscName;
            // ContainsUnwantedSymbols returns the cleaned name through the ref argument, and the
            // disc name is replaced only when it reports a change.
            if (ConverterBase.ContainsUnwantedSymbols(ref replacedName))
            {
                _settings.DiscName = replacedName;
            }
            _settings.UpdateDiscFormats();
            // If the burn cannot start, the temporary folder is deleted and the method returns
            // with the dialog still open.
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, ConverterCommon.Models.ConvertSettings.SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            // Reads the first track, so this step expects at least one track to be loaded.
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();
            // Sets a true dialog result, which makes ShowDialog return true in ShowProperties, so
            // the timer cleanup there is skipped on this path.
            if (_bdProperties != null)
            {
                _bdProperties.DialogResult = true;
                _bdProperties = null;
            }
            // Any failure to keep the monitor awake is swallowed so it cannot stop the conversion.
            try
            {
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {
            }
            ProgressViewModel pViewModel = new ProgressViewModel(_manager, _installSubtitlesPackAction,_goldPackSellingWizardFactory, _options, _licenseManagers, _advertisingGAnalyticsCollector,
                BusinessChecker.IsBusiness, _viewFactory, new SuperSpeedPackProgressViewModel(_superSpeedPackFactory, _installSuperSpeedPackAction, _licenseManagers, _isSuperSpeedPackEnabled), _amplitudeAnalyticCollectorProvider, _conversionRatioUpdater, _settings, new DravotoDialogShower(), _paymentParametersBuilder,
                _country, _applicationShortName);
            // ProgressClosed runs only after ShowProgress returns.
            pViewModel.ShowProgress(_updateProgressStateAction);
            ProgressClosed();
        }

        /// <summary>
        /// Order matters: drives and the destination action are set up, and a first calculation is
        /// started, before the view is created and given this as DataContext.
        /// </summary>
        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(ApplicationEvents.DisplayNagScreenOnOutputSettings);
            }
            // Resets the overwrite flag each time the dialog opens, so an earlier overwrite choice
            // does not carry over.
            SettingsBase.RewriteExistenedFile = false;
            InitDrives();
            SetActionByDestinationType();
            // Assigns the current value back to itself so the DriveIndex setter runs again after
            // InitDrives has rebuilt the drive list.
            DriveIndex = DriveIndex;
            CalculateOutputBDProperties();
            _bdProperties = new BDPropertiesView { Owner = MainView._MainView, DataContext = this };
            // Burner handlers are added only while the modal dialog is open and are removed as
            // soon as it closes, whatever the result.
            _manager.AddHandlerBurner();
            bool? showDialogResult = _bdProperties.ShowDialog();
            // Only a false result stops the calculation timer. A true result, set by StartProcess,
            // and a null result both leave it alone.
            if (showDialogResult == false)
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
        /// When the calculator reports that it started a calculation, the labels are refreshed so
        /// they show the calculating state, and the result arrives later through
        /// CalculationFinished. When nothing was started, the finish handler runs at once so the
        /// labels and settings still update.
        /// </summary>
        public void CalculateOutputBDProperties()
        {
            bool isCalculationStarted;
            _outputBDPropertiesCalc.CalculateProperties(out isCalculationStarted);
            if (isCalculationStarted)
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
        /// Also called directly from CalculateOutputBDProperties, so it must work both as an event
        /// handler and as a plain call.
        /// </summary>
        void CalculationOutputBDPropertiesFinished()
        {
            _settings.OutputProperties = _outputBDPropertiesCalc.PropertiesString;
            OnPropertyChanged("DiscQualityColor");
            OnPropertyChanged("DiscQualityExplanation");
            OnPropertyChanged("DiscQualityTitle");
            OnPropertyChanged("ClockImage");
            OnPropertyChanged("IsCalculatingFormatProperties");
            OnPropertyChanged("BDVideoProps");
            OnPropertyChanged("BDAudioProps");
            // Cleared last, after the properties string has been stored in the settings.
            _settings.IsCalculatingConvertSettings = false;
        }

        /// <summary>
        /// Forwards cancellation to the calculator; the CalculationFinished subscription is kept.
        /// </summary>
        void CancelCalculationBDProperties()
        {
            _outputBDPropertiesCalc.CancelCalculation();
        } 
        #endregion

        #region Destructor

        /// <summary>
        /// Registry values are written before the base class disposes its resources.
        /// </summary>
        public void Dispose()
        {
            WriteToRegistry();
            base.Dispose();
        }

        /// <summary>
        /// Returns the open dialog, or null after Cancel or a successful start has dropped it.
        /// </summary>
        protected override System.Windows.Window GetView()
        {
            return _bdProperties;
        }

        #endregion
    }
}
