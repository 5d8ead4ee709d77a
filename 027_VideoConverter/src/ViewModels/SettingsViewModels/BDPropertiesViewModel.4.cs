/*
 * Backs the Blu-ray output settings window. It turns list-box indexes for disc size and menu type
 * into values on the shared BD settings object. It keeps the output video and audio description
 * strings current through an OutputBDPropertiesCalc, and raises change notifications so the bound
 * quality text, colour and clock image refresh. ShowProperties prepares the drives, runs a first
 * calculation and shows the window, with the burn manager's handlers attached only around the
 * navigation call. StartProcess saves the project, checks the output path, cleans the disc name
 * and asks the manager to burn; only if that succeeds does it log statistics, close the window and
 * start processing.
 */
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
using Monetization.Payments;
using Monetization.Wizards;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.FileFormat.WithMenu.DVD.BD;
using VideoConverter.Models.FileFormat.WithMenu.DVD.SharedSystemClasses;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels.SettingsViewModels.Navigation;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel: BurnPropertiesViewModel
    {
        #region BD private members

        /// <summary>
        /// Kept so StartProcess can remove the temp folder when the burn manager refuses to start.
        /// </summary>
        private readonly ITempFolderManager _tempFolderManager;

        #endregion

        #region BD constructors

        /// <summary>
        /// Builds the two disc-size labels once for the type, from localized templates filled with
        /// "BD" and followed by the disc capacity, for example " (25 GB)" for the standard disc.
        /// </summary>
        static BDPropertiesViewModel()
        {
            BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
            DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";
        }

        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit,
                                     IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
                                     IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
                                     WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager,
                                     INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
                                     ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector)
            : base(cProp, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, urlTracksResolutionStatisticsManager,
                   options, tempFolderManager, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
            _settings = cProp;
            _manager = manager;
            _manager.ConvertPropertiesViewModel = this;
            _outputBdPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            // Subscribed here, before anything can start a calculation, so later results are
            // stored in the settings by CalculationOutputBdPropertiesFinished.
            _outputBdPropertiesCalc.CalculationFinished += CalculationOutputBdPropertiesFinished;
            _workingProject = workingProject;
            _tempFolderManager = tempFolderManager;
            // Order matters: DiscLayerIndex treats position 0 as BDStandard and position 1 as
            // BDDoubleLayer.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);
            // Order matches MenuIndex: 0 is Motion, 1 is Text and 2 is NoMenu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Closes this window through the navigator. StartProcess also calls it after the burn has
        /// started, so the window goes away before processing begins.
        /// </summary>
        protected override void Cancel()
        {
            _navigator.CloseByInstance(this);
        }

        #region public properties (public get/set pairs)

        public override int DiscLayerIndex
        {
            get
            {
                // Any disc size other than the two BD sizes is shown as index 0.
                switch (_settings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        return 0;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        return 1;
                };
                return 0;
            }
            set
            {
                // Output properties are recalculated only when the size really changes, and an
                // index other than 0 or 1 leaves the settings alone. The quality notifications
                // below are raised in every case.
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
                // A menu type outside the three known values is shown as index 0.
                switch (_settings.MenuType)
                {
                    case BDMenuType.Motion:
                        return 0;
                    case BDMenuType.Text:
                        return 1;
                    case BDMenuType.NoMenu:
                        return 2;
                }
                return 0;
            }
            set
            {
                // Unknown indexes are ignored, and this setter raises no change notification.
                switch (value)
                {
                    case 0:
                        _settings.MenuType = BDMenuType.Motion;
                        break;
                    case 1:
                        _settings.MenuType = BDMenuType.Text;
                        break;
                    case 2:
                        _settings.MenuType = BDMenuType.NoMenu;
                        break;
                }
            }
        }

        public string BDVideoProps
        {
            get { return _outputBdPropertiesCalc.VideoProperties; }
        }

        public string BDAudioProps
        {
            get { return _outputBdPropertiesCalc.AudioProperties; }
        }

        public bool BDSingleFile
        {
            // True only for exactly one track, so BDBatchFiles is true both for several tracks and
            // for an empty track list.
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
                // While the calculator is still running the quality is not final, so a generic
                // estimating explanation is shown instead of one tied to the current quality.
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
                }
                // Any other quality value yields an empty explanation.
                return string.Empty;
            }
        }

        #endregion

        #region public methods

        public override string WindowTitle
        {
            get { return string.Format(QuavaLia.WndTitleOutputParameters, "Blu-ray"); }
        }

        public override string TitleLabel
        {
            get { return string.Format(MiroVia.WndLblDVDTitle, "Blu-ray"); }
        }

        public override string MenuLabel
        {
            get { return string.Format(MiroVia.WndLblDVDMenuType, "Blu-ray"); }
        }

        public override string DestinationLabel
        {
            get { return string.Format(MiroVia.WndLblChooseDVDAction, "Blu-ray"); }
        }

        public override bool IsDVD
        {
            // Always false, because this model configures Blu-ray output.
            get { return false; }
        }

        protected override void StartProcess()
        {
            // The analytics event is sent only while the remove-branding offer is visible.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputConvertClickedEvent());
            }

            // The project is saved before any check, so it is stored even when the start is
            // aborted below.
            _workingProject.SafeSaveProject();


            if (!CheckOutputPath())
                return;

            // Records whether a calculation is still running.
            // CalculationOutputBdPropertiesFinished sets the flag back to false when a calculation
            // ends.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;

            string discName = _settings.DiscName;
            // The disc name is written back only when the check reports unwanted symbols, using
            // the value the call placed in discName through ref.
            if (ConverterBase.ContainsUnwantedSymbols(ref discName))
            {
                _settings.DiscName = discName;
            }
            // Disc formats are refreshed after the name cleanup, so Burn sees the final settings.
            _settings.UpdateDiscFormats();

            // If the manager declines to burn, the temp folder is deleted and the window stays
            // open.
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }

            // Logging, closing and starting happen in this order, and only after Burn succeeded.
            StatisticLogBeforeConversion();
            Cancel();
            StartProcessInternal();
        }

        private void StatisticLogBeforeConversion()
        {
            // Reads Track.Tracks[0], so at least one track must be loaded. Keys get a "#BD"
            // suffix, and the join value is "Batch" when joining is off.
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            StatisticLog.LogValues(StatisticKeys.TaskType,
                StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            }

            // Each time the window opens, overwriting of existing files starts out turned off.
            SettingsBase.RewriteExistenedFile = false;

            InitDrives();
            SetActionByDestinationType();
            // Assigning the property to itself runs its setter again for the current drive, after
            // InitDrives has rebuilt the drive list.
            DriveIndex = DriveIndex;

            // Runs before the window is shown, so the video, audio and quality text are filled in.
            CalculateOutputBdProperties();
            // Burner handlers are attached only for the duration of the NavigateTo call and are
            // removed right after it returns.
            _manager.AddHandlerBurner();
            _navigator.NavigateTo(this);
            _manager.RemoveHandlerBurner();
        }


        public void CalculateOutputBdProperties()
        {
            bool wasSizeChanged;
            // wasSizeChanged decides the path taken. When it is true, only the bound display
            // properties are refreshed here, and storing the result is left to the
            // CalculationFinished handler subscribed in the constructor. When it is false, that
            // handler runs directly.
            _outputBdPropertiesCalc.CalculateProperties(out wasSizeChanged);
            if (wasSizeChanged)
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
                CalculationOutputBdPropertiesFinished();
            }
        }

        private void CalculationOutputBdPropertiesFinished()
        {
            // Saves the calculator's summary string into the settings and refreshes every bound
            // value that depends on the result. It then clears the IsCalculatingConvertSettings
            // flag that StartProcess may have set.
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

        protected override void StartConvertWithAudioFeatureExecute()
        {
            base.StartConvertWithAudioFeatureExecute();
            // After the base behaviour runs, opens the selling wizard and tags it with the
            // start-with-audio source.
            _sellingWizardsManager.StartMegaPackEverywhereSellingWizard(MegaPackPurchaseFormSource.ChooseFormatStartConvertWithAudioFeature);
        }
        #endregion
        #endregion
    }
}
