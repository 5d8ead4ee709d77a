/*
 * Configures a Blu-ray burn. It maps the chosen disc size and menu style between list indexes and
 * the BDSettings enums, shows the video and audio properties produced by an
 * OutputBDPropertiesCalc, and starts the burn. ShowProperties prepares drives and the destination
 * action, starts a property calculation and opens the view while the manager's burner handler is
 * attached. A calculation may end at once or later through the CalculationFinished event; both
 * routes end in CalculationOutputBdPropertiesFinished, which stores the result in the settings and
 * refreshes the quality bindings. StartProcess runs its checks in a fixed order and calls the
 * manager's Burn only when every earlier check has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Analytics.Events.Common;
using Analytics.Events.FVC;
using Common;
using Common.Tools;
using Common.Tools.License;
using Common.Services;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.Services;
using AlvaLin;
using Monetization.Wizards;
using Toggling;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager;
using VideoConverter.Services;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using StatisticKeys = VideoConverter.Tools.StatisticKeys;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        #region Properties

        /// <summary>
        /// Registers this instance with the manager and builds the calculator over the live track
        /// list. The calculator's completion handler is subscribed before anything can start a
        /// calculation, so no result is missed.
        /// </summary>
        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, INavigator navigator, Analytics.IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector, IPrefixProvider prefixProvider, ILicenseValidator megaPackLicenseValidator)
            : base(cProp, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, urlTracksResolutionStatisticsManager, options, tempFolderManager, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector, prefixProvider, megaPackLicenseValidator)
        {
            _settings = cProp;
            _manager = manager;
            _manager.ConvertPropertiesViewModel = this;
            _outputBdPropertiesCalc = new OutputBDPropertiesCalc(_settings, Track.Tracks, options);
            _outputBdPropertiesCalc.CalculationFinished += CalculationOutputBdPropertiesFinished;
            _workingProject = workingProject;
            _tempFolderManager = tempFolderManager;
            // The list order is what DiscLayerIndex relies on: index 0 is the standard disc and
            // index 1 the double-layer disc.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);
            // The order must match MenuIndex: 0 is Motion, 1 is Text and 2 is No menu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        #region Methods

        /// <summary>
        /// StartProcess also calls this to close the window just before the conversion starts.
        /// </summary>
        protected override void Cancel()
        {
            _navigator.CloseByInstance(this);
        }

        #endregion

        /// <summary>
        /// Any disc size other than BDDoubleLayer reads as 0, so an unexpected size shows as the
        /// standard disc.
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
            // A recalculation runs only when the size really changes. For example, choosing 1
            // while the size is BDStandard sets BDDoubleLayer and recalculates, but choosing 1
            // again does not. Values other than 0 and 1 leave the size as it is.
            set
            {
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

                // These notifications are raised on every set, including when nothing changed.
                OnPropertyChanged("DiscQualityExplanation");
                OnPropertyChanged("DiscQualityColor");
                OnPropertyChanged("DiscQualityTitle");
                OnPropertyChanged("ClockImage");
            }
        }

        /// <summary>
        /// Unknown menu types read as 0 (Motion), and values outside 0 to 2 are ignored on write.
        /// This setter raises no change notification.
        /// </summary>
        public int MenuIndex
        {
            get
            {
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
                switch (value)
                {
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

        /// <summary>
        /// Returns the calculator's latest string. Bindings learn about a new value only through
        /// the notifications raised in CalculateOutputBdProperties and
        /// CalculationOutputBdPropertiesFinished.
        /// </summary>
        public string BDVideoProps
        {
            get { return _outputBdPropertiesCalc.VideoProperties; }
        }

        public string BDAudioProps
        {
            get { return _outputBdPropertiesCalc.AudioProperties; }
        }

        /// <summary>
        /// True only for exactly one track, so an empty list counts as a batch.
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
        /// While a calculation is running, the estimation text replaces the quality text. A quality
        /// not listed here yields an empty string.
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
                        return string.Empty;
                }
            }
        }

        public override string WindowTitle
        {
            // Fills the shared template with "Blu-ray"; the labels below fill DVD-worded templates
            // the same way.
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
            get { return false; }
        }

        /// <summary>
        /// The order is fixed: name prefix, project save, playlist expansion, path check, name
        /// cleanup, format update, YouTube checks, burn, statistics, close, then start.
        /// </summary>
        protected override void StartProcess()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputConvertClickedEvent());
            }

            // The prefix is added before the name is checked for unwanted symbols, so the prefix
            // is checked too.
            DiscName = _prefixProvider.GetFileNamePrefix() + _settings.DiscName;

            // The project is saved before the track list is changed below.
            _workingProject.SafeSaveProject(null);

            if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
            {
                // ToList takes a copy because the loop changes Track.Tracks. Each playlist is
                // replaced by its video tracks, which are appended at the end of the list rather
                // than at the playlist's position.
                var urlPlayListTracks = Track.Tracks.Where(t => t is URLPlayListTrack).ToList();
                foreach (var track in urlPlayListTracks)
                {
                    Track.Tracks.Remove(track);
                    Track.Tracks.AddRange(((URLPlayListTrack)track).VideoTracks);
                }
                // The event is raised once, however many playlists were expanded.
                if (urlPlayListTracks.Any())
                {
                    _analytics.HandleEvent(new FvcStartPlaylistDownloadEvent());
                }
            }

            // Returning here leaves any playlists already expanded.
            if (!CheckOutputPath())
            {
                return;
            }

            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;
            var discName = _settings.DiscName;
            // ContainsUnwantedSymbols edits discName by ref and returns true when it changed it.
            // Only then is the cleaned name written back.
            var EditedName = ConverterBase.ContainsUnwantedSymbols(ref discName);
            if (EditedName)
            {
                DiscName = discName;
            }

            _settings.UpdateDiscFormats();

            // When login succeeds, the callback refreshes the YouTube track info using the
            // returned cookie.
            if (YoutubeLoginFlow.IsNeedToShowLoginWindow)
            {
                YoutubeLoginFlow.Login(
                    res =>
                        {
                            if (res.IsLoginSuccess)
                            {
                                var updater = new YoutubeTrackUpdater();
                                updater.UpdateYoutubeTracksInfo(res.Cookie, this._settings);
                            }
                        }, this._analytics);
            }

            // The burn is abandoned if any non-playlist YouTube track has no video link. The event
            // is logged only when login was required and a cookie exists, which separates a failed
            // lookup after login from a login that never happened.
            if (Track.YoutubeTracks.Where(t => !t.IsPlaylistTrack).Any(t => t.LinkInfo.VideoLink.Any() == false))
            {
                if (YoutubeLoginFlow.IsNeedToLogin
                    && !string.IsNullOrEmpty(YoutubeLoginFlow.Cookie))
                {
                    _analytics.HandleEvent(new YoutubeLoginFlowEvents.EmptyVideoLinkAfterLogin());
                }

                return;
            }

            // If Burn fails, the temp folder is removed and the window stays open.
            if (!_manager.Burn())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }

            // Statistics are logged only after Burn has succeeded.
            StatisticLogBeforeConversion();

            Cancel();
            StartProcessInternal();
        }

        /// <summary>
        /// Reads Track.Tracks[0], so at least one track must be present.
        /// </summary>
        private void StatisticLogBeforeConversion()
        {
            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);

            StatisticLog.LogValues(StatisticKeys.BDDestination, _settings.BurnAction);

            // A joined job logs its join way; otherwise it logs "Batch".
            StatisticLog.LogValues(
                StatisticKeys.Join + "#BD",
                JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            // The total duration is turned into a value by StatisticTimeSpanToSeconds10 before
            // logging.
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#BD",
                StatisticKeys.StatisticTimeSpanToSeconds10(SizeEstimator.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            StatisticLog.LogValues(
                StatisticKeys.TaskType,
                StatisticKeys.TrackToString(Track.Tracks[0]) + " TO BD");
            StatisticKeys.LogTracks();
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            }

            SettingsBase.RewriteExistenedFile = false;
            // Drives must be loaded before the destination action is chosen and DriveIndex is
            // re-applied.
            InitDrives();
            SetActionByDestinationType();
            DriveIndex = DriveIndex; //for update state to Burn action
            CalculateOutputBdProperties();

            // RemoveHandlerBurner directly follows NavigateTo, so the burner handler is attached
            // only for the length of that call.
            _manager.AddHandlerBurner();
            _navigator.NavigateTo(this);
            _manager.RemoveHandlerBurner();
        }

        /// <summary>
        /// When isWork is false, the finish handler is called directly, so the settings get the
        /// result either way. When it is true, only the bindings are refreshed here, and the result
        /// arrives later through the CalculationFinished event wired in the constructor.
        /// </summary>
        public void CalculateOutputBdProperties()
        {
            bool isWork;
            _outputBdPropertiesCalc.CalculateProperties(out isWork);
            if (isWork)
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
        /// Copies PropertiesString into the settings and clears IsCalculatingConvertSettings, which
        /// StartProcess sets from IsCalculatingFormatProperties.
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

        /// <summary>
        /// Builds the two disc-size labels once for all instances by filling the templates with
        /// "BD" and adding the 25 GB and 50 GB capacities.
        /// </summary>
        static BDPropertiesViewModel()
        {
            BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
            DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";
        }
    }
}
