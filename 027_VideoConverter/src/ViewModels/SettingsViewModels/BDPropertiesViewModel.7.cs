/*
 * Backs the Blu-ray output settings screen on top of a burn-properties base class. The constructor
 * stores the settings and manager, hands the manager a reference to this view model, and creates
 * an OutputBDPropertiesCalc whose CalculationFinished event reports back here. It also fills
 * DiscLayers and Menus in the order that the index properties map to. ShowProperties prepares the
 * drives, starts an estimate and shows the screen, with burner handlers attached only around that
 * navigation. StartProcess saves the project, validates the output path and disc name, then burns.
 * It logs statistics and shows progress only when Burn succeeds. Calculation results reach the
 * settings object and the bindings through property-change notifications.
 */
#region

using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using Common;
using Common.Services;
using Common.Tools;
using System;
using System.Windows;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Properties;
using VideoConverter.Tools;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using Monetization.Services;
using Analytics;
using Monetization.Wizards;
using Toggling;
using Toggling.Experiments;
using Toggling.Experiments.RemoveBrandingInApp;
using GAnalytics.Common;
using BDWriter;

#endregion

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        static BDPropertiesViewModel()
        {
            // Both labels are built once per type and added to every instance's DiscLayers, so
            // their order must match indices 0 and 1 in DiscLayerIndex.
            BDSize = "" + String.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
            DlBDSize = "" + String.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";
        }

        #region Added Dependencies

        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IProgressViewModel progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, Action<RemoveBrandingPackPurchaseFormSource> installRemoveBrandingPackAction,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, IAnalyticsCollectorProvider removeBrandingPackAnalyticsCollectorProvider,
            WorkingProject workingProject, IOptions options, ILicenseManagers licenseManagers, ITempFolderManager tempFolderManager,
            IAnalytics analytics, ICompatibilityChecker compatibilityChecker, IExperiment<RemoveBrandingInAppExperimentVariants> inAppExperimentVariant,
            Action<Action> onRemoveBrandingCompletedAction, INavigator navigator) :
            base(cProp, manager, regedit, removeBrandingVisibilityProvider, installRemoveBrandingPackAction, urlTracksResolutionStatisticsManager,
                removeBrandingPackAnalyticsCollectorProvider, options, licenseManagers, tempFolderManager,
                analytics, compatibilityChecker, inAppExperimentVariant, onRemoveBrandingCompletedAction, navigator)
        {
            _settings = cProp;
            _manager = manager;
            _progressViewModel = progressViewModel;
            // Gives the manager a back reference to this view model before any calculation or burn
            // runs.
            _manager.ConvertPropertiesViewModel = this;

            // The estimate is computed over the current global track list, and its finished event
            // routes results into CalculationOutputBDPropertiesFinished.
            _outputBDPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            _outputBDPropertiesCalc.CalculationFinished += CalculationOutputBDPropertiesFinished;

            _removeBrandingPackAnalyticsCollectorProvider = removeBrandingPackAnalyticsCollectorProvider;
            _workingProject = workingProject;
            _tempFolderManager = tempFolderManager;

            // Index 0 is the 25 GB standard disc and index 1 is the 50 GB double-layer disc.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // Order matches MenuIndex: 0 is the motion menu, 1 the text menu and 2 no menu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        #endregion

        #region Abstract realization

        protected override void Cancel()
        {
            _navigator.CloseByInstance(this);
        }

        public override int DiscLayerIndex
        {
            get
            {
                switch (_settings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        {
                            return 0;
                        }
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        {
                            return 1;
                        }
                }
                // Any disc size other than the two Blu-ray sizes shows as the first entry.
                return 0;
            }
            set
            {
                // The estimate is recalculated only when the size actually changes; for example,
                // choosing 1 while BDStandard is set switches to BDDoubleLayer and recalculates,
                // while choosing it again does nothing here.
                switch (value)
                {
                    case 0:   //BDSingle
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDStandard)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDStandard;
                            CalculateOutputBDProperties();
                        }
                        break;
                    case 1:     //BDDouble
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDDoubleLayer)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                            CalculateOutputBDProperties();
                        }
                        break;
                }
                // These notifications are raised on every set, even when the value is unchanged or
                // not 0 or 1, so quality-related bindings always refresh.
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
        }

        #region Menu

        public int MenuIndex
        {
            get
            {
                switch (_settings.MenuType)
                {
                    case BDMenuType.DravotoMotion:  { return 0; }
                    case BDMenuType.DravotoClassic: { return 1; }
                    case BDMenuType.NoMenu:          { return 2; }
                }
                // An unrecognised menu type shows as the first entry.
                return 0;
            }
            set
            {                
                // Values outside 0 to 2 are ignored, and this setter raises no change
                // notification.
                switch (value)
                {                    
                    case 0:
                        _settings.MenuType = BDMenuType.DravotoMotion;
                        break;
                    case 1:
                        _settings.MenuType = BDMenuType.DravotoClassic;
                        break;
                    case 2:
                        _settings.MenuType = BDMenuType.NoMenu;
                        break;
                }                
            }
        }

        #endregion Menu

        public string BDVideoProps
        {
            get { return _outputBDPropertiesCalc.VideoProperties; }
        }

        public string BDAudioProps
        {
            get { return _outputBDPropertiesCalc.AudioProperties; }
        }

        public bool BDSingleFile
        {
            // One track means single-file output; zero tracks or two and more count as batch.
            get { return Track.Tracks.Count == 1; }
        }

        public bool BDBatchFiles
        {
            get { return !BDSingleFile; }
        }

        public override string DiscQualityExplanation
        {
            get
            {
                // While an estimate is still running, the generic estimation text replaces the
                // quality-specific one.
                if(IsCalculatingFormatProperties) return MiroVia.WndLblBDQualityExtimationExplanation;
                switch (_settings.DiscQuality)
                {
                    case DiscSettings.DiscQualities.Good:
                        {
                            return MiroVia.BDOutputQualityExplanationGood;
                        }
                    case DiscSettings.DiscQualities.Econom:
                        {
                            return MiroVia.BDOutputQualityExplanationStandard;
                        }
                    case DiscSettings.DiscQualities.Bad:
                        {
                            return MiroVia.BDOutputQualityExplanationLow;
                        }
                    case DiscSettings.DiscQualities.CanNotWrite:
                        {
                            return QuavaLia.BDTooLong;
                        }
                    default:
                        {
                            // Any other quality value yields an empty explanation.
                            return string.Empty;
                        }
                }
            }
        }

        #endregion Abstract realization

        #region Stubs of abstract

        public override string WindowTitle
        {
            // "Blu-ray" is inserted into shared format strings that are also used with other disc
            // names.
            get { return String.Format(QuavaLia.WndTitleOutputParameters, "Blu-ray"); }
        }

        public override string TitleLabel
        {
            get { return String.Format(MiroVia.WndLblDVDTitle, "Blu-ray"); }
        }

        public override string MenuLabel
        {
            get { return String.Format(MiroVia.WndLblDVDMenuType, "Blu-ray"); }
        }


        public override string DestinationLabel
        {
            get { return String.Format(MiroVia.WndLblChooseDVDAction, "Blu-ray"); }
        }

        public override bool IsDVD
        {
            get { return false; }
        }

        #endregion Stubs of abstract

        #region Choose

        protected override void StartProcess()
        {
            #region Analytics
            // The watermark analytics event is sent only when the provider reports that branding
            // removal should be shown.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(
                   GAnalytics.Common.ApplicationEvents.BD_Conversion_Started_WithWatermark);

            }
            #endregion Analytics
            // The project is saved before any validation, so it is kept even if the output path
            // check then aborts.
            _workingProject.SafeSaveProject(null);

            if (!CheckOutputPath()) return;

            // Records whether the estimate is still pending in the settings used for the burn;
            // CalculationOutputBDPropertiesFinished later sets it back to false.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;

            string discname = _settings.DiscName;
            // The name is passed by ref, and the cleaned value is written back only when unwanted
            // symbols were found.
            if (ConverterBase.ContainsUnwantedSymbols(ref discname))
            {
                _settings.DiscName = discname;
            }
            // Disc formats are refreshed after the disc name is final and before the manager
            // burns.
            _settings.UpdateDiscFormats();
            // When Burn returns false, the temp folder is removed and nothing is logged or shown.
            if (_manager.Burn() == false)
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }

            // It is where record of parameters of conversion is made, so if the user has pressed on a cross and has interrupted conversion _manager it is not necessary to write down
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            // Joined output logs the join way; separate files log "Batch".
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            // The task type is built from the first track only, followed by " TO BD".
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();

            // A failure to keep the monitor powered is swallowed, so the progress display still
            // follows.
            try
            {
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {
            }
            _progressViewModel.ShowProgress();

            ProgressClosed();
        }

        public override void ShowProperties()
        {
            #region Analytics
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _removeBrandingPackAnalyticsCollectorProvider.GetInstance().Send(
                   GAnalytics.Common.ApplicationEvents.BD_Conversion_Settings_WithWatermark);
            }
            #endregion Analytics
            // The overwrite flag is reset to false every time this screen opens.
            SettingsBase.RewriteExistenedFile = false;
            InitDrives();
            SetActionByDestinationType();
            // Assigning DriveIndex to itself runs its setter again against the drives just loaded
            // by InitDrives.
            DriveIndex = DriveIndex;
            // The estimate is recomputed on every open so it reflects the current tracks and
            // settings.
            CalculateOutputBDProperties();
            // Burner handlers stay attached only for the span of the NavigateTo call and are
            // removed right after it returns.
            _manager.AddHandlerBurner();
            _navigator.NavigateTo(this);
            _manager.RemoveHandlerBurner();
        }


        #endregion

        #region BD Output Props calculation

        /// <summary>
        /// Its results are read by BDVideoProps and BDAudioProps and copied into
        /// _settings.OutputProperties when a calculation finishes.
        /// </summary>
        OutputBDPropertiesCalc _outputBDPropertiesCalc;

        public void CalculateOutputBDProperties()
        {

            bool calculating;
            _outputBDPropertiesCalc.CalculateProperties(out calculating);

            // True means the result is still pending, so bindings are told to show the interim
            // state; false means a result is ready now, so the finish step runs directly.
            if (calculating)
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

        private void CalculationOutputBDPropertiesFinished()
        {
            // The estimate string is stored in the settings first, and the calculating flag is
            // cleared last.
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

        #endregion  BD Output Props calculation

        /// <summary>
        /// Because this hides the base Dispose with new, the registry write happens only when
        /// Dispose is called through a BDPropertiesViewModel-typed reference.
        /// </summary>
        public new void Dispose()
        {
            WriteToRegistry();
            base.Dispose();
        }
    }
}
