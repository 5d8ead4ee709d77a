/*
 * Drives the Blu-ray output settings window: it turns the user's disc size and menu choices into
 * BDSettings, shows the estimated video, audio and quality results, and starts the burn. The
 * constructor wires an OutputBDPropertiesCalc to the settings and the current track list and
 * subscribes to its CalculationFinished event. ShowProperties runs the first calculation before
 * navigating to the window, and any later disc size change runs it again.
 * CalculateOutputBdProperties either applies the results at once or leaves that to the finish
 * handler. StartProcess validates, saves, asks the manager to burn, logs statistics, closes the
 * window and hands off to the base class.
 */
using System;
using Analytics;
using Analytics.Events.FVC;
using BDWriter;
using Common;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using Monetization.Wizards;
using VideoConverter.Models.Burn;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        /// <summary>
        /// Registers this instance as the manager's properties view model and keeps the settings,
        /// calculator, project and temp folder manager in fields. The calculator's finish event is
        /// routed to CalculationOutputBdPropertiesFinished, so every completed estimate ends up in
        /// the settings.
        /// </summary>
        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
            ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(cProp, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, urlTracksResolutionStatisticsManager, options, tempFolderManager, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
            _settings = cProp;
            _manager = manager;
            _manager.ConvertPropertiesViewModel = this;
            _outputBdPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            _outputBdPropertiesCalc.CalculationFinished += CalculationOutputBdPropertiesFinished;
            _workingProject = workingProject;
            _tempFolderManager = tempFolderManager;

            // The order of these entries must match the index mapping in DiscLayerIndex (0
            // standard, 1 double layer). The menu entries must match MenuIndex (0 motion, 1
            // text/still, 2 none). BDSize and DlBDSize are already set, because the static
            // constructor runs before the first instance.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        protected override void Cancel()
        {
            _navigator.CloseByInstance(this);
        }

        public override Int32 DiscLayerIndex
        {
            get
            {
                // Any disc size other than the two Blu-ray sizes is shown as the first entry, the
                // standard layer.
                switch (_settings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        return 0;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        return 1;
                }

                return 0;
            }
            set
            {
                // The estimate is recalculated only when the size really changes, so picking the
                // selected entry again does no work. Indexes other than 0 and 1 leave the settings
                // untouched, but the four quality notifications below are still raised for every
                // assignment.
                switch (value)
                {
                    case 0:
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDStandard)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDStandard;
                            CalculateOutputBdProperties();
                        }
                        break;
                    case 1:
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDDoubleLayer)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                            CalculateOutputBdProperties();
                        }
                        break;
                }

                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
        }

        public int MenuIndex
        {
            get
            {
                // Motion maps to 0, Still to 1 and No to 2, and any other menu type falls back to
                // 0. The setter ignores values outside 0–2 and raises no change notification.
                switch (_settings.MenuType)
                {
                    case BDMenuType.Motion:
                        return 0;
                    case BDMenuType.Still:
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
                        _settings.MenuType = BDMenuType.Still;
                        break;
                    case 2:
                        _settings.MenuType = BDMenuType.No;
                        break;
                }
            }
        }

        public String BDVideoProps
        {
            get { return _outputBdPropertiesCalc.VideoProperties; }
        }

        public String BDAudioProps
        {
            get { return _outputBdPropertiesCalc.AudioProperties; }
        }

        public Boolean BDSingleFile
        {
            // True only for exactly one track. BDBatchFiles is its negation, so an empty track
            // list counts as batch.
            get { return Track.Tracks.Count == 1; }
        }

        public Boolean BDBatchFiles
        {
            get { return !BDSingleFile; }
        }

        public override String DiscQualityExplanation
        {
            get
            {
                // While an estimate is running, this returns the estimation notice instead of a
                // quality text, so stale quality is never shown. A quality value with no matching
                // case returns an empty string.
                if (IsCalculatingFormatProperties)
                    return MiroVia.WndLblBDQualityExtimationExplanation;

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
                        return String.Empty;
                }
            }
        }

        public override String WindowTitle
        {
            get
            {
                return String.Format(QuavaLia.WndTitleOutputParameters, "Blu-ray");
            }
        }

        public override String TitleLabel
        {
            get { return String.Format(MiroVia.WndLblDVDTitle, "Blu-ray"); }
        }

        public override String MenuLabel
        {
            get
            {
                return String.Format(MiroVia.WndLblDVDMenuType, "Blu-ray");
            }
        }

        public override string DestinationLabel
        {
            get
            {
                return String.Format(MiroVia.WndLblChooseDVDAction, "Blu-ray");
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
        /// The order matters. The project is saved before the output path is checked, so it is
        /// saved even when the check fails. A failed burn request deletes the temp folder and
        /// returns. Only a successful one logs statistics, closes the window and starts the
        /// process.
        /// </summary>
        protected override void StartProcess()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputConvertClickedEvent());
            }

            _workingProject.SafeSaveProject();
            if (!CheckOutputPath())
            {
                return;
            }

            // Tells the settings whether an estimate was still running when the user started the
            // burn.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;

            // ContainsUnwantedSymbols takes the disc name by ref. The changed name is written back
            // only when it reports unwanted symbols.
            var weirdSymbol = _settings.DiscName;
            if (ConverterBase.ContainsUnwantedSymbols(ref weirdSymbol))
                _settings.DiscName = weirdSymbol;

            _settings.UpdateDiscFormats();
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }

            StatisticLogBeforeConversion();

            Cancel();
            StartProcessInternal();
        }

        private void StatisticLogBeforeConversion()
        {
            // Most keys get a "#BD" suffix so Blu-ray values are kept apart. Joining is logged by
            // its join way, or as "Batch" otherwise. The task type is built from the first track,
            // for example an entry that ends in " TO BD".
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();

        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            }

            // Resets the overwrite flag each time the window opens, so a previous choice to
            // overwrite does not carry over.
            SettingsBase.RewriteExistenedFile = false;

            InitDrives();
            SetActionByDestinationType();
            // Assigns the property to itself to run its setter again with the current value after
            // InitDrives has refilled the drive list.
            DriveIndex = DriveIndex;
            CalculateOutputBdProperties();
            // The burner handlers are attached only around the NavigateTo call and are removed
            // right after it returns.
            _manager.AddHandlerBurner();
            _navigator.NavigateTo(this);
            _manager.RemoveHandlerBurner();
        }

        public void CalculateOutputBdProperties()
        {
            Boolean needToRecalculateSizeEstimation;
            // When the calculator reports that a size estimate must be redone, only the displayed
            // values are refreshed here. The results are then applied by
            // CalculationOutputBdPropertiesFinished when CalculationFinished fires. Otherwise the
            // results are applied at once.
            _outputBdPropertiesCalc.CalculateProperties(out needToRecalculateSizeEstimation);
            if (needToRecalculateSizeEstimation)
            {
                OnPropertyChanged("BDVideoProps");
                OnPropertyChanged("BDAudioProps");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
                return;
            }
            CalculationOutputBdPropertiesFinished();
        }

        private void CalculationOutputBdPropertiesFinished()
        {
            // Copies the finished properties text into the settings, refreshes every bound result,
            // and clears the calculating flag that StartProcess may have set.
            _settings.OutputProperties = _outputBdPropertiesCalc.PropertiesString;
            OnPropertyChanged("DiscQualityColor");
            OnPropertyChanged("DiscQualityExplanation");
            OnPropertyChanged("DiscQualityTitle");
            OnPropertyChanged("ClockImage");
            OnPropertyChanged("IsCalculatingFormatProperties");
            OnPropertyChanged("BDVideoProps");
            OnPropertyChanged("BDAudioProps");

            _settings.IsCalculatingConvertSettings = false;
        }


        static BDPropertiesViewModel()
        {
            // Builds the two disc size labels once for all instances, with fixed capacities of 25
            // GB and 50 GB appended.
            BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
            DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";
        }
    }
}
