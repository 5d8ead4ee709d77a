/*
 * Drives the Blu-ray output settings form: it maps the form's list positions for disc size and
 * menu type onto BDSettings, shows the computed output video, audio and quality text, and starts
 * the burn. The constructor links the burn manager back to this view model and creates an
 * OutputBDPropertiesCalc over the settings and the current tracks. A change of disc size triggers
 * a recalculation. The result arrives either at once or later through the calculator's
 * CalculationFinished event, and both paths end in the same finishing method that copies the
 * result into the settings. ShowProperties prepares drives and properties and attaches the
 * manager's burner handlers before NavigateTo, then detaches them once NavigateTo returns.
 */
using System;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using Monetization.Wizards;
using Common;
using Common.Tools;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Models.TracksResolution;
using VideoConverter.Tools;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.WizardsController;
using Analytics.Events.FVC;
using Analytics.Events.FVC.NewDesignRemoveBranding;
using Common.Services;
using Analytics;
using Toggling.Experiments;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        /// <summary>
        /// Label for list index 0 of DiscLayers, which DiscLayerIndex maps to BDStandard; the
        /// formatted resource text is followed by the fixed " (25 GB)" suffix.
        /// </summary>
        private static readonly string BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
        /// <summary>
        /// Label for list index 1 of DiscLayers, which DiscLayerIndex maps to BDDoubleLayer.
        /// </summary>
        private static readonly string DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";

        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IProgressViewModel progressViewModel, 
            IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            Action<RemoveBrandingPackPurchaseFormSource> installRemoveBrandingPackAction, 
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject,
            IOptions options, ILicenseManagers licenseManagers, 
            ITempFolderManager tempFolderManager, 
            Action<Action> onRemoveBrandingCompletedAction,
            bool isFvcNewDesignRbExperimentEnabled,
            INavigator navigator,
            IAnalytics analytics,
            IAvailableExperimentsRegistry availableExperimentsRegistry)
            : base(cProp, manager, progressViewModel, regedit, removeBrandingVisibilityProvider,
            installRemoveBrandingPackAction, urlTracksResolutionStatisticsManager, options, licenseManagers, tempFolderManager, 
            onRemoveBrandingCompletedAction,
            isFvcNewDesignRbExperimentEnabled,
            navigator,
            analytics,
            availableExperimentsRegistry
            )
        {
            _settings = cProp;
            _manager = manager;
            // The manager keeps a reference back to this view model, so one manager instance is
            // tied to the last view model built over it.
            _manager.ConvertPropertiesViewModel = this;
            _outputBdPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            // When the calculator runs separately, its CalculationFinished event is the only route
            // by which the result reaches _settings.OutputProperties.
            _outputBdPropertiesCalc.CalculationFinished += CalculationOutputBdPropertiesFinished;
            _workingProject = workingProject;
            _tempFolderManager = tempFolderManager;
            _isFvcNewDesignRbExperimentEnabled = isFvcNewDesignRbExperimentEnabled;

            // Insertion order is significant: DiscLayerIndex treats position 0 as standard and
            // position 1 as double layer.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // Order must match MenuIndex: 0 is Motion, 1 is Text, 2 is No menu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        /// <summary>
        /// Only closes this view through the navigator; settings already written by the property
        /// setters are not rolled back here.
        /// </summary>
        protected override void Cancel()
        {
            _navigator.CloseByInstance(this);
        }
        
        public override int DiscLayerIndex
        {
            get
            {
                // Any DiscSize other than the two Blu-ray sizes reads as index 0, the standard
                // disc.
                switch (_settings.DiscSize)
                {
                    case BDSettings.DiscSizes.BDStandard:
                        return 0;

                    case BDSettings.DiscSizes.BDDoubleLayer:
                        return 1;

                    default:
                        return 0;
                }     
            }
            set
            {
                // Picking the size already set skips the recalculation. Indexes other than 0 or 1
                // leave the settings unchanged, but the four quality notifications below are
                // raised in every case.
                switch (value)
                {
                    case 0:
                        if (_settings.DiscSize == BDSettings.DiscSizes.BDStandard)
                            break;
                        _settings.DiscSize = BDSettings.DiscSizes.BDStandard;
                        CalculateOutputBdProperties();
                        break;

                    case 1:
                        if (_settings.DiscSize == BDSettings.DiscSizes.BDDoubleLayer)
                            break;
                        _settings.DiscSize = BDSettings.DiscSizes.BDDoubleLayer;
                        CalculateOutputBdProperties();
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
                // An unrecognised MenuType reads as index 0, the motion menu.
                switch (_settings.MenuType)
                {
                    case BDWriter.BDMenuType.Motion:
                        return 0;

                    case BDWriter.BDMenuType.Text:
                        return 1;

                    case BDWriter.BDMenuType.No:
                        return 2;

                    default:
                        return 0;
                }
            }
            set
            {
                // Out-of-range indexes return without changing MenuType. No change notification is
                // raised by this setter for any value.
                switch (value)
                {
                    default:
                        return;
                    case 0:
                        _settings.MenuType = BDWriter.BDMenuType.Motion;
                        break;

                    case 1:
                        _settings.MenuType = BDWriter.BDMenuType.Text;
                        break;

                    case 2:
                        _settings.MenuType = BDWriter.BDMenuType.No;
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
            // With zero tracks this is false, so BDBatchFiles reports true.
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
                // While a calculation is still running, the estimation text is shown regardless of
                // the stored quality.
                if (IsCalculatingFormatProperties)
                {
                    return MiroVia.WndLblBDQualityExtimationExplanation;
                }
                switch (_settings.DiscQuality)
                {
                    case BDSettings.DiscQualities.Good:
                        return MiroVia.BDOutputQualityExplanationGood;

                    case BDSettings.DiscQualities.Econom:
                        return MiroVia.BDOutputQualityExplanationStandard;

                    case BDSettings.DiscQualities.Bad:
                        return MiroVia.BDOutputQualityExplanationLow;

                    // CanNotWrite means the content does not fit the selected disc and gets its
                    // own message. Any quality not listed yields an empty string.
                    case BDSettings.DiscQualities.CanNotWrite:
                        return QuavaLia.BDTooLong;
                }
                return string.Empty;
            }
        }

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
            get
            {
                return false;
            }
        }

        protected override void StartProcess()
        {
            // Analytics events are sent only when the remove-branding offer is visible.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputConvertClickedEvent());
            }

            // The project is saved before the output path is checked, so it is saved even when the
            // check stops the burn.
            _workingProject.SafeSaveProject(null);

            if (!CheckOutputPath())
            {
                return;
            }

            // Records whether a calculation was still running when the burn started;
            // CalculationOutputBdPropertiesFinished later resets this to false.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;

            string title = _settings.DiscName;
            // The call receives the title by ref, and the possibly altered title is written back
            // to the settings only when unwanted symbols were reported.
            if (ConverterBase.ContainsUnwantedSymbols(ref title))
            {
                _settings.DiscName = title;
            }

            // Disc formats are refreshed from the current settings before Burn reads them.
            _settings.UpdateDiscFormats();

            // On a failed burn start the temp folder is removed and no statistics are logged.
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }

            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            // Logs the join mode when tracks are joined, otherwise the literal "Batch".
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            // Reads Track.Tracks[0], so this point requires at least one track.
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();
            StartProcessInternal();
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent());
            }

            // Overwriting of existing files is switched off each time the form is opened.
            SettingsBase.RewriteExistenedFile = false;
            InitDrives();
            SetActionByDestinationType();
            // Assigning the property to itself re-runs the DriveIndex setter with its current
            // value after InitDrives has rebuilt the drive list.
            DriveIndex = DriveIndex;
            CalculateOutputBdProperties();
            // The burner handlers are attached only while NavigateTo runs and are removed right
            // after it returns.
            _manager.AddHandlerBurner();

            _analytics.HandleEvent(new FvcNewDesignRbShowPropertiesEvent(_isFvcNewDesignRbExperimentEnabled));

            _navigator.NavigateTo(this);

            _manager.RemoveHandlerBurner();
        }

        #region Property  OutputBDProperties

        /// <summary>
        /// The out flag tells whether the calculator is working separately. If so, the display
        /// properties are refreshed now to show the in-progress state, and the finish step runs
        /// later from CalculationFinished. Otherwise the result is ready and the finish step runs
        /// immediately.
        /// </summary>
        public void CalculateOutputBdProperties()
        {
            bool isCalculatingSeparately;
            _outputBdPropertiesCalc.CalculateProperties(out isCalculatingSeparately);
            if (isCalculatingSeparately)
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

        /// <summary>
        /// Shared finish step for both calculation paths. It stores the calculator's
        /// PropertiesString in the settings and refreshes every bound display property. It then
        /// clears the IsCalculatingConvertSettings flag that StartProcess may have set.
        /// </summary>
        private void CalculationOutputBdPropertiesFinished()
        {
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

        #endregion
    }
}
