/*
 * Settings screen for burning the loaded tracks to Blu-ray. It maps combo box indexes for disc
 * size and menu type onto BDSettings and uses OutputBDPropertiesCalc to estimate video, audio and
 * quality text. ShowProperties prepares the drives and the estimate, attaches the manager's burner
 * handler around the NavigateTo call, and removes it afterward. When CalculateProperties reports
 * that it started, the result arrives later through CalculationFinished; otherwise the finish
 * handler runs at once. Either way the result is copied into the settings and the quality bindings
 * are refreshed. StartProcess closes the view and starts processing only if the manager's Burn
 * succeeds.
 */
using System.Linq;
using Common;
using Common.Presets;
using Common.Tools;
using Common.DravotoDialogs;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ActionAfter;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using BDWriter;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using Monetization.Wizards;
using MiroVia = VideoConverter.Properties.MiroVia;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using Analytics;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        public BDPropertiesViewModel(
            BDSettings cProp, BDBurnManager manager, IConversionProgressUiService progressViewModel,
            IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
            WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager,
            INavigator navigator,IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, IDravotoDialogShower dialogShower)
            : base(cProp, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, urlTracksResolutionStatisticsManager, options, tempFolderManager, navigator,analytics, sellingWizardsManager, dialogShower)
        {
            _settings = cProp;
            _manager = manager;
            // The manager keeps a back reference to this view model.
            _manager.ConvertPropertiesViewModel = this;

            // The calculator reads Track.Tracks, and its finish event is wired before any
            // calculation can start.
            _outputBdPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            _outputBdPropertiesCalc.CalculationFinished += CalculationOutputBdPropertiesFinished;

            _workingProject = workingProject;
            _tempFolderManager = tempFolderManager;

            // The order fixes the indexes: 0 is the 25 GB entry and 1 is the 50 GB entry, matching
            // DiscLayerIndex.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // The order matches MenuIndex: 0 Motion, 1 Pictures (the DVDMenuText label), 2 NoMenu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        static BDPropertiesViewModel()
        {
            // The labels are built once per process; for example, the DVDStandard format filled
            // with "BD" followed by " (25 GB)".
            BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
            DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";
        }

        protected override void Cancel()
        {
            _navigator.CloseByInstance(this);
        }

        public override int DiscLayerIndex
        {
            set
            {
                switch (value)
                {
                    case 0:
                        // Re-selecting the current size skips the recalculation, yet the four
                        // notifications below still fire. Any index other than 0 or 1 changes
                        // nothing.
                        if (_settings.DiscSize == DiscSettings.DiscSizes.BDStandard) break;
                        _settings.DiscSize = DiscSettings.DiscSizes.BDStandard;
                        CalculateOutputBdProperties();
                        break;
                    case 1:
                        if (_settings.DiscSize == DiscSettings.DiscSizes.BDDoubleLayer) break;
                        _settings.DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                        CalculateOutputBdProperties();
                        break;
                }
                
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
            get
            {
                switch (_settings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        return 0;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        return 1;
                    default:
                        // Any other disc size reads as index 0.
                        return 0;
                }
            }
        }

        public int MenuIndex
        {
            get
            {
                switch (_settings.MenuType)
                {
                    case BDMenuType.Motion:
                        return 0;
                    case BDMenuType.Pictures:
                        return 1;
                    case BDMenuType.NoMenu:
                        return 2;
                    default:
                        // Unknown menu types display as Motion, and the setter ignores indexes
                        // outside 0 to 2.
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
                        _settings.MenuType = BDMenuType.Pictures;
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
            get
            {
                // True for exactly one track; BDBatchFiles is its inverse, so zero tracks counts
                // as batch.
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

        public override string DiscQualityExplanation
        {
            get
            {
                // While the estimate is running, a placeholder replaces the quality verdict.
                if (IsCalculatingFormatProperties)
                    return MiroVia.WndLblBDQualityExtimationExplanation;

                switch(_settings.DiscQuality)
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
                        return string.Empty;
                }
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
            get
            {
                return string.Format(MiroVia.WndLblChooseDVDAction, "Blu-ray");
            }
        }

        public override bool IsDVD
        {
            get { return false; }
        }

        protected override void StartProcess()
        {
            // The analytics event is sent only when the remove branding offer is visible.
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new Analytics.Events.FVC.RemoveBrandingOutputConvertClickedEvent());
            }
            // The project is saved before the path check, so it is saved even when the check stops
            // the burn.
            _workingProject.SafeSaveProject();

            if (!CheckOutputPath())
                return;
            // Carries the running state of the estimate into the settings;
            // CalculationOutputBdPropertiesFinished clears it again.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;
            string title = _settings.DiscName;
            // The title is passed by ref and written back only when unwanted symbols were found.
            if (ConverterBase.ContainsUnwantedSymbols(ref title))
            {
                _settings.DiscName = title;
            }
            _settings.UpdateDiscFormats();
            // If Burn fails, the temp folder is deleted and the view stays open.
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }
            // On success, statistics are logged, the view is closed, and then processing starts,
            // in that order.
            StatisticLogBeforeConversion();
            Cancel();
            StartProcessInternal();
        }

        private void StatisticLogBeforeConversion()
        {
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);
            // Keys get a "#BD" suffix; when files are not joined, the join way is logged as
            // "Batch".
            StatisticLog.LogValues(StatisticKeys.Join + "#BD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD", StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            // Track.Tracks[0] is indexed, so at least one track must be loaded here.
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new Analytics.Events.FVC.RemoveBrandingOutputFormShownEvent(Format));
            }
            // The overwrite flag is reset every time the screen is shown.
            SettingsBase.RewriteExistenedFile = false;

            InitDrives();
            SetActionByDestinationType();
            // The self-assignment runs the DriveIndex setter again, so its effects apply to the
            // drives just initialised.
            DriveIndex = DriveIndex;

            CalculateOutputBdProperties();
            _manager.AddHandlerBurner();
            _navigator.NavigateTo(this);
            // The burner handler is attached only for the span of the NavigateTo call.
            _manager.RemoveHandlerBurner();
        }

        public void CalculateOutputBdProperties()
        {
            bool start;
            // start tells whether a calculation was launched; if so, the properties are notified
            // now so the UI shows the in-progress state.
            _outputBdPropertiesCalc.CalculateProperties(out start);
            if(start)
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
                // Nothing was started, so the result is applied immediately.
                CalculationOutputBdPropertiesFinished();
            }
        }

        private void CalculationOutputBdPropertiesFinished()
        {
            // Stores the calculated string before the notifications, so bindings read the new
            // value.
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
    }
}
