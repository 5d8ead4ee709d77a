/*
 * Backs the DVD output-settings dialog by translating the dialog's list indexes for disc size,
 * menu type, aspect, TV system and audio into fields of the shared DVDSettings object. After each
 * change it rebuilds the dependent option lists and raises change notifications. ShowProperties
 * prepares the settings from the tracks, fills the lists, picks a usable menu template and shows
 * the window modally. StartProcess checks the output path, cleans the disc name, recomputes
 * formats, asks the burn manager to burn, logs statistics, closes the window and starts
 * processing. Menu preview bitmaps are reloaded after template or aspect changes, and the disc
 * name is shortened to fit the template's title area whenever it changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Analytics.Events.FVC;
using Common;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using ConverterCommon.ViewModels;
using Dravoto.Themes;
using Monetization.Wizards;
using VideoConverter.Commands;
using VideoConverter.Models;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.Views;
using StatisticKeys = ConverterCommon.Tools.StatisticKeys;

namespace VideoConverter.ViewModels
{
    public class DVDPropertiesViewModel : BurnPropertiesViewModel
    {
        #region Constants

        /// <summary>
        /// Display labels for the disc-size list; DiscLayers receives them in the order mini,
        /// standard, double layer, matching DiscLayerIndex 0, 1 and 2.
        /// </summary>
        private static readonly string DlDVDSize = string.Format(MiroVia.DVDDouble, "DVD") + " (8.5 GB)";
        private static readonly string DVDSize = string.Format(MiroVia.DVDStandard, "DVD") + " (4.7 GB)";
        private static readonly string MiniDVDSize = MiroVia.DVDMini + " (1.4 GB)";

        /// <summary>
        /// Property names passed to OnPropertyChanged; a binding refreshes only if the string
        /// equals the bound property's name.
        /// </summary>
        private const string DVDBitrateString = "Bitrate";
        private const string DVDVideoPropsString = "DVDVideoProps";
        private const string DVDAudioPropsString = "AudioProps";
        private const string DVDAudioIndexString = "AudioPropsIndex";
        private const string DVDSystemTextString = "DVDSystemText";
        private const string DVDSystemIndexString = "DVDSystemIndex";
        private const string DVDSystemsString = "DVDSystems";
        private const string DVDPropertiesViewModelString = "DVDPropertiesViewModel";

        private const string MenuTemplateWidthString = "MenuTemplateWidth";
        private const string MenuTemplatePreviewString = "MenuTemplatePreview";
        private const string MenuTemplatePreviewBgrString = "MenuTemplatePreviewBgr";

        /// <summary>
        /// Preview size in millimetres: 131x74 is about 1.77:1 (16:9) and 99x74 about 1.34:1 (4:3);
        /// both aspects use the same height of 74.
        /// </summary>
        const int MenuTemplateWidthWideScreen = 131; // mm
        const int MenuTemplateHeightWideScreen = 74; // mm
        const int MenuTemplateWidthNoWideScreen = 99; //mm

        #endregion

        #region Fields

        /// <summary>
        /// StartProcess tests this field directly for null, so no cast to the view type happens
        /// when no window exists.
        /// </summary>
        private object _dvdPropertiesWindow;

        /// <summary>
        /// The dialog's window; kept untyped underneath so the dialog's model loads where WPF is missing (tests under Mono).
        /// </summary>
        // ReSharper disable once InconsistentNaming
        protected DVDPropertiesView _dvdProperties
        {
            get { return (DVDPropertiesView)_dvdPropertiesWindow; }
            set { _dvdPropertiesWindow = value; }
        }

        private readonly DVDSettings _settings;
        private readonly DVDBurnManager _manager;

        private DelegateCommand _editTemplateCommand;

        /// <summary>
        /// An empty string means "not yet set"; the DVDDiscName getter then copies DiscName into
        /// it.
        /// </summary>
        private string _DVDDiscName = string.Empty;

        #endregion

        #region Initialization

        public DVDPropertiesViewModel(DVDSettings cProp, DVDBurnManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, IOptions options, ITempFolderManager tempFolderManager, INavigator navigator, Analytics.IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector, IPrefixProvider prefixProvider, ILicenseValidator megaPackLicenseValidator)
            : base(cProp, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, urlTracksResolutionStatisticsManager, options, tempFolderManager, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector, prefixProvider, megaPackLicenseValidator)
        {
            _settings = cProp;
            _manager = manager;
            // Gives the burn manager a back reference to this view model.
            _manager.ConvertPropertiesViewModel = this;

            // List order is part of the index mapping: Aspects index 0 is widescreen, and Menus
            // positions 0 to 3 (Motion, Thumbnail, Text, No) are translated by MenuIndex.
            Aspects = new ObservableCollection<string> {"16:9", "4:3"};
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuThumbnail);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);

            DiscLayers.Add(MiniDVDSize);
            DiscLayers.Add(DVDSize);
            DiscLayers.Add(DlDVDSize);

            // Both lists stay empty until UpdateDVDSystems and UpdateAudioProps run in
            // ShowProperties or after a disc-size change.
            DVDSystems = new ObservableCollection<string>();
            AudioProps = new ObservableCollection<string>();

            // Listening to its own notifications lets any DiscName change re-run TrimDVDTitle.
            PropertyChanged += DVDPropertiesViewModel_PropertyChanged;
        }

        /// <summary>
        /// Lazily mirrors DiscName: while the backing value is empty the getter copies DiscName, so
        /// setting it to "" makes the next read fall back to DiscName again. The setter raises a
        /// notification only on a real change.
        /// </summary>
        public string DVDDiscName
        {
            get
            {
                if (_DVDDiscName != string.Empty)
                    return _DVDDiscName;

                _DVDDiscName = DiscName;
                return _DVDDiscName;
            }
            set
            {
                if (value == _DVDDiscName) return;

                _DVDDiscName = value;
                OnPropertyChanged("DVDDiscName");
            }
        }

        /// <summary>
        /// Setting DialogResult on a window opened with ShowDialog closes it and returns from
        /// ShowDialog in ShowProperties. Clearing DataContext detaches the bindings, and the null
        /// field makes later code skip the window.
        /// </summary>
        protected override void Cancel()
        {
            if (_dvdProperties != null)
            {
                _dvdProperties.DialogResult = false;
                _dvdProperties.DataContext = null;
                _dvdProperties = null;
            }
        }

        #endregion

        public override int DiscLayerIndex
        {
            get
            {
                // Any size outside the three DVD sizes shows as the standard DVD (index 1).
                switch (_settings.DVDSize)
                {
                    case DiscSettings.DiscSizes.DVDMini:
                        return 0;

                    case DiscSettings.DiscSizes.DVDStandard:
                        return 1;

                    case DiscSettings.DiscSizes.DVDDoubleLayer:
                        return 2;

                    default:
                        return 1;
                }
            }
            set
            {
                // Formats and lists are rebuilt only when the size actually changes, and values
                // other than 0 to 2 change nothing. UpdateDiscFormats must run first because the
                // list rebuilds read DiscQuality and AudioFormats.
                switch (value)
                {
                    case 0:
                        if (_settings.DVDSize != DiscSettings.DiscSizes.DVDMini)
                        {
                            _settings.DVDSize = DiscSettings.DiscSizes.DVDMini;
                            _settings.UpdateDiscFormats();
                            UpdateDVDSystems();
                            UpdateAudioProps();
                        }
                        break;

                    case 1:
                        if (_settings.DVDSize != DiscSettings.DiscSizes.DVDStandard)
                        {
                            _settings.DVDSize = DiscSettings.DiscSizes.DVDStandard;
                            _settings.UpdateDiscFormats();
                            UpdateDVDSystems();
                            UpdateAudioProps();
                        }
                        break;

                    case 2:
                        if (_settings.DVDSize != DiscSettings.DiscSizes.DVDDoubleLayer)
                        {
                            _settings.DVDSize = DiscSettings.DiscSizes.DVDDoubleLayer;
                            _settings.UpdateDiscFormats();
                            UpdateDVDSystems();
                            UpdateAudioProps();
                        }
                        break;
                }

                // Notifications are raised even when nothing changed, so the quality, bitrate and
                // audio displays always refresh.
                OnPropertyChanged(DVDVideoPropsString);
                OnPropertyChanged(DVDBitrateString);
                OnPropertyChanged(DVDAudioPropsString);
                OnPropertyChanged(DVDAudioIndexString);
                OnPropertyChanged(DiscQualityExplanationString);
                OnPropertyChanged(DiscQualityColorString);
                OnPropertyChanged(DiscQualityTitleString);
                OnPropertyChanged(DVDCanNotWriteQualityVisibilityString);
                OnPropertyChanged(DVDGoodQualityVisibilityString);
                OnPropertyChanged(DVDBadQualityVisibilityString);
                OnPropertyChanged(DVDEconomQualityVisibilityString);
                OnPropertyChanged(ClockImageString);
            }
        }

        public override int MenuIndex
        {
            // Settings-to-dialog mapping: 3 to 0 (Motion), 4 to 1 (Thumbnail), 2 to 2 (Text), 0 to
            // 3 (No). Settings value 1 and unknown values show as "No menu".
            get
            {
                switch (_settings.MenuIndex)
                {
                    case 0:
                        return 3;
                    case 2:
                        return 2;
                    case 3:
                        return 0;
                    case 4:
                        return 1;
                    default:
                        return 3;
                }
            }
            // Inverse of the getter. Values outside 0 to 3 leave the setting unchanged, and this
            // setter raises no notification.
            set
            {
                switch (value)
                {
                    case 0:
                        _settings.MenuIndex = 3;
                        break;
                    case 1:
                        _settings.MenuIndex = 4;
                        break;
                    case 2:
                        _settings.MenuIndex = 2;
                        break;
                    case 3:
                        _settings.MenuIndex = 0;
                        break;
                }
            }
        }

        public override ObservableCollection<string> Aspects { get; protected set; }

        public override int AspectIndex
        {
            // Index 0 is 16:9, matching the order of Aspects.
            get { return !_settings.IsWideScreen ? 1 : 0; }
            set
            {
                // For example, value 1 sets IsWideScreen false and width 99. UpdateMenuTemplate
                // then reloads the 4:3 preview images and retrims the title against the narrower
                // 4:3 limit.
                _settings.IsWideScreen = value == 0;
                MenuTemplateWidth = value == 0 ? MenuTemplateWidthWideScreen : MenuTemplateWidthNoWideScreen;
                UpdateMenuTemplate();
                OnPropertyChanged(MenuTemplateWidthString);
            }
        }

        public string AspectText
        {
            get { return _settings.IsWideScreen ? "16:9  " : "4:3  "; }
        }

        public override string Bitrate
        {
            // Shows the video bitrate divided by 1000; for example, 8000000 becomes "8000 Kbps  ".
            get { return _settings.VideoFormat.Bitrate / 1000 + " Kbps  "; }
        }

        public static string DVDAudioPropsToString(WelroTo.FormatCodecAudio audioFormat)
        {
            // Produces "codec, N Kbps, channels", with the bitrate divided by 1000 as in Bitrate.
            string audioProps = Presets.AudioCodecToString(audioFormat.CodecBSTR);
            audioProps += ", " + audioFormat.Bitrate / 1000 + " Kbps, " + ChannelsToStringConverter.Convert(audioFormat.Channels);
            return audioProps;
        }

        /// <summary>
        /// Only the first two entries of AudioFormats are shown, so it must hold at least two. The
        /// combo box's DataContext is detached while the list is cleared and refilled, then
        /// reattached so it picks up the new items.
        /// </summary>
        private void UpdateAudioProps()
        {     
            if(_dvdProperties != null)
                _dvdProperties.cmbDVDAudio.DataContext = null;

            AudioProps.Clear();
            AudioProps.Add(DVDAudioPropsToString(_settings.AudioFormats[0]));
            AudioProps.Add(DVDAudioPropsToString(_settings.AudioFormats[1]));
            if (_dvdProperties != null)
                _dvdProperties.cmbDVDAudio.DataContext = this;
        }

        public ObservableCollection<string> AudioProps { get; set; }

        public int AudioPropsIndex
        {
            get { return _settings.AudioIndex; }
            set
            {
                // A combo box whose items are cleared reports index -1; ignoring it keeps the
                // stored audio choice.
                if (value != -1)
                    _settings.AudioIndex = value;
            }
        }

        public override string DiscQualityExplanation
        {
            get
            {
                // CanNotWrite chooses a "too long" message by disc size, with standard as the
                // fallback; any other unmatched quality returns an empty string.
                switch (_settings.DiscQuality)
                {
                    case DiscSettings.DiscQualities.Good:
                        return MiroVia.DVDOutputQualityExplanationGood;
                    case DiscSettings.DiscQualities.Econom:
                        return MiroVia.DVDOutputQualityExplanationStandard;
                    case DiscSettings.DiscQualities.Bad:
                        return MiroVia.DVDOutputQualityExplanationLow;
                    case DiscSettings.DiscQualities.CanNotWrite:
                        switch (_settings.DVDSize)
                        {
                            
                            case DiscSettings.DiscSizes.DVDMini:
                                return MiroVia.DVDTooLong5;
                            case DiscSettings.DiscSizes.DVDStandard:
                                return MiroVia.DVDTooLong20;
                            case DiscSettings.DiscSizes.DVDDoubleLayer:
                                return MiroVia.DVDTooLong38;
                            default:
                                return MiroVia.DVDTooLong20;
                        }
                    default:
                        return "";
                }
            }
        }

        #region Titles

        #region Window title

        public override string WindowTitle
        {
            get { return string.Format(Common.QuavaLia.WndTitleOutputParameters, "DVD"); }
        }

        #endregion

        #region TitleLabel

        public override string TitleLabel
        {
            get { return string.Format(MiroVia.WndLblDVDTitle, "DVD"); }
        }

        #endregion

        #region Menu label

        public override string MenuLabel
        {
            get { return string.Format(MiroVia.WndLblDVDMenuType, "DVD"); }
        }

        public override string DestinationLabel
        {
            get { return string.Format(MiroVia.WndLblChooseDVDAction, "DVD"); }
        }

        #endregion

        #endregion

        #region AudioProp

        /// <summary>
        /// Constant flag that shared base-class code can test to take DVD-specific paths.
        /// </summary>
        public override bool IsDVD
        {
            get { return true; }
        }

        #endregion

        #region DVD Systems

        public override ObservableCollection<string> DVDSystems { get; set; }

        public override int DVDSystemIndex
        {
            // The TV system lives in the global Options instance, not in _settings. Index 0 is
            // PAL, matching the order used in UpdateDVDSystems.
            get { return !Options.Instance.IsPAL ? 1 : 0; }
            set
            {
                switch (value)
                {
                    case 0:
                        Options.Instance.IsPAL = true;
                        break;
                    case 1:
                        Options.Instance.IsPAL = false;
                        break;
                }
                // Formats are recomputed even for values other than 0 or 1, but only the bitrate
                // notification is raised.
                _settings.UpdateDiscFormats();
                OnPropertyChanged(DVDBitrateString);                
            }
        }

        /// <summary>
        /// Adds exactly two entries, PAL first, with resolutions that depend on the current
        /// DiscQuality, so this must run after UpdateDiscFormats. The combo box is detached during
        /// the rebuild as in UpdateAudioProps.
        /// </summary>
        private void UpdateDVDSystems()
        {
            if (_dvdProperties != null)
                _dvdProperties.cmbDVDSystems.DataContext = null;

            DVDSystems.Clear();
            DVDSystems.Add(DVDSystemText(true, _settings.DiscQuality));
            DVDSystems.Add(DVDSystemText(false, _settings.DiscQuality));
            OnPropertyChanged(DVDSystemsString);
            OnPropertyChanged(DVDSystemIndexString);

            if (_dvdProperties != null)
                _dvdProperties.cmbDVDSystems.DataContext = this;
        }

        /// <summary>
        /// For example, PAL with Good gives "PAL 720x576 25 fps", and NTSC with Econom gives "NTSC
        /// 352x480 29.97 fps". Bad and CanNotWrite share the lowest resolution; any other quality
        /// adds no resolution ("PAL  25 fps").
        /// </summary>
        public string DVDSystemText(bool isPAL, DiscSettings.DiscQualities quality)
        {
            string item = isPAL ? "PAL " : "NTSC ";

            switch (quality)
            {
                case DiscSettings.DiscQualities.Good:
                    item += isPAL ? "720x576" : "720x480";
                    break;

                case DiscSettings.DiscQualities.Econom:
                    item += isPAL ? "352x576" : "352x480";
                    break;

                case DiscSettings.DiscQualities.Bad:
                case DiscSettings.DiscQualities.CanNotWrite:
                    item += isPAL ? "352x288" : "352x240";
                    break;
            }

            item += isPAL ? " 25 fps" : " 29.97 fps";
            return item;
        }

        #endregion

        protected override void StartProcess()
        {
            // The order matters: save the project, place playlist videos, validate the path, clean
            // the name, recompute formats, then burn. Statistics and notifications happen only
            // after Burn succeeds.
            WorkingProject.SaveProject(null);
            // A true result means playlist videos were placed, and it is reported as a
            // playlist-download event.
            if (URLPlayListTrack.PutVideosInPlace(Track.Tracks))
                _analytics.HandleEvent(new FvcStartPlaylistDownloadEvent());

            if (!CheckOutputPath())
            {
                return;
            }

            // ContainsUnwantedSymbols may rewrite the name through ref. The cleaned value is
            // written back only when it reports true, and it goes through DiscName so the change
            // is announced.
            string discName = _settings.DiscName;

            if (ConverterBase.ContainsUnwantedSymbols(ref discName))
            {
                DiscName = discName;
            }

            _settings.UpdateDiscFormats();

            // When the manager declines to burn, the temp folder is deleted and the dialog stays
            // open.
            if (!_manager.Burn())
            {
                ConverterCommon.Models.Options.Instance.DeleteTempFolder();
                return;
            }

            StatisticLog.LogValues(StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(VideoConverter.Tools.StatisticKeys.DVDDestination, _settings.BurnAction);
            StatisticLog.LogValues(StatisticKeys.Join + "#DVD", JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(StatisticKeys.TotalDuration + "#DVD", StatisticKeys.StatisticTimeSpanToSeconds10(SettingsBase.TotalDuration));
            StatisticLog.LogValues(StatisticKeys.FilesCount + "#DVD", Track.Tracks.Count);
            // Track.Tracks[0] requires at least one track at this point.
            StatisticLog.LogValues(StatisticKeys.TaskType, StatisticKeys.TrackToString(Track.Tracks[0]) + " TO DVD");
            StatisticKeys.LogTracks();

            // Closing the window ends ShowDialog in ShowProperties, which then removes the burner
            // handler.
            if (_dvdPropertiesWindow != null)
                CloseProperties();

            // A failure to keep the monitor awake is swallowed so the burn still starts.
            try
            {
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {

            }

            // Colleagues are told about the started job, with the manager as payload, before
            // StartProcessInternal runs.
            Mediator.Instance.NotifyColleagues(ViewModelMessage.DVDConverterStarted, _manager);

            StartProcessInternal();
        }

        /// <summary>
        /// The started job closes the dialog's window (a WPF type, touched only here).
        /// </summary>
        private void CloseProperties()
        {
            // A true DialogResult closes the modal window; clearing the field prevents later use
            // of the closed window.
            _dvdProperties.DialogResult = true;
            _dvdProperties = null;
        }

        /// <summary>
        /// Blocks until the dialog closes. The settings are prepared from the tracks before the
        /// window is built so that its first bindings see final values.
        /// </summary>
        public override void ShowProperties()
        {
            SettingsBase.RewriteExistenedFile = false;
            InitDrives();

            SetActionByDestinationType();

            // Assigning the property to itself runs its setter with the current value after
            // InitDrives has refreshed the drives.
            DriveIndex = DriveIndex;

            foreach (var track in Track.Tracks)
            {
                // Only URL tracks whose detection finished as Completed or Warning push their
                // properties into the settings; other tracks are skipped.
                var vublTrack = track as URLTrack;
                if (vublTrack != null && (vublTrack.DetectResult == URLTrack.DetectResultType.Completed
                                          || vublTrack.DetectResult == URLTrack.DetectResultType.Warning))
                {
                    vublTrack.FillProperties(_settings);
                }
            }

            // The aspect is derived first, then formats, then the system and audio lists that
            // depend on those formats.
            _settings.CalculateDVDAspect();

            _settings.UpdateDiscFormats();
            UpdateDVDSystems();
            UpdateAudioProps();
            _dvdProperties = new DVDPropertiesView
                                 {
                                     Owner = MainView._MainView,
                                     DataContext = this
                                 };

            // Steps the template index down while the selected template is a demo and the license
            // check fails; EnsureLicenseIsValid is called on every pass. For example, if indexes 2
            // and 1 are demos and 0 is not, the index ends at 0. If index 0 is also a demo, it
            // becomes -1 and the exception is thrown before the list is read at -1.
            while (SelectedTemplate.IsDemoVersion && !_goldPackLicenseManager.EnsureLicenseIsValid())
            {
                _settings.MenuTemplateIndex--;
                if (_settings.MenuTemplateIndex < 0)
                    throw new Exception("No themes available!");
            }


            // The preview is built only after the template index is final. Height is always 74,
            // and width follows the aspect.
            UpdateMenuTemplate();
            MenuTemplateHeight = MenuTemplateHeightWideScreen;
            MenuTemplateWidth = _settings.IsWideScreen ? MenuTemplateWidthWideScreen : MenuTemplateWidthNoWideScreen;

            // The burner handler is attached only while the modal dialog is open.
            _manager.AddHandlerBurner();
            _dvdProperties.ShowDialog();
            _manager.RemoveHandlerBurner();
        }


        /// <summary>
        /// Declared with new, so WriteToRegistry runs only when Dispose is called through a
        /// DVDPropertiesViewModel-typed reference; a call through the base type goes straight to
        /// the base implementation.
        /// </summary>
        public new void Dispose()
        {
            WriteToRegistry();
            base.Dispose();
        }

        #region Custom Menu Template

        public ICommand EditDVDMenuTemplateCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (_editTemplateCommand == null)
                    _editTemplateCommand = new DelegateCommand(EditDVDMenuTemplate);

                return _editTemplateCommand;
            }
        }

        private void EditDVDMenuTemplate()
        {
            // The constructor flag is true for 4:3.
            var vm = new DVDCustomMenuViewModel(!_settings.IsWideScreen);
            DVDMenuTemplate tempTemplate;
            int tempTemplateIndex;
            string tempDiscName;
            // The dialog receives the template list, current index, disc name and owner window,
            // and returns an edited template, index and name. Nothing is applied unless it returns
            // true.
            if (vm.ShowDVDMenuProperties(_settings.MenuTemplateList, _settings.MenuTemplateIndex, out tempTemplate, out tempTemplateIndex, DiscName, out tempDiscName,_dvdProperties))
            {
                // The index is stored first because the next line writes the edited template at
                // that index.
                _settings.MenuTemplateIndex = tempTemplateIndex;
                _settings.MenuTemplateList[_settings.MenuTemplateIndex] = tempTemplate;

                // The edited template is also passed to DVDMenuTemplate's static update before the
                // name and preview are refreshed.
                DVDMenuTemplate.UdpateDVDMenuTemplate(tempTemplateIndex, tempTemplate);
                DiscName = tempDiscName;
                OnPropertyChanged(DiscNameString);

                UpdateMenuTemplate();
            }
        }

        /// <summary>
        /// Both bitmaps are replaced on every UpdateMenuTemplate and announced by name.
        /// </summary>
        public Bitmap MenuTemplatePreviewBgr { get; set; }
        public Bitmap MenuTemplatePreview { get; set; }


        /// <summary>
        /// Millimetre sizes from the constants above; these properties raise no notifications, so
        /// AspectIndex announces the width itself.
        /// </summary>
        public int MenuTemplateWidth { get; set; }
        public int MenuTemplateHeight { get; set; }

        private DVDMenuTemplate SelectedTemplate
        {
            // MenuTemplateIndex must be a valid index into MenuTemplateList.
            get { return _settings.MenuTemplateList[_settings.MenuTemplateIndex]; } 
        }

        private void UpdateMenuTemplate()
        {
            // The foreground always comes from the template's background path. The second image
            // depends on the template type, and for the No type both images are replaced.
            MenuTemplatePreview = new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, _settings.MenuTemplateList[_settings.MenuTemplateIndex].TemplateBackgroungPath));
            switch (SelectedTemplate.Type)
            {
                case DVDMenuTemplateType.Custom:
                    // A custom template uses the user image only if it is enabled, the path is
                    // non-empty and the file exists; otherwise it falls back to the
                    // aspect-specific template image.
                    if (_settings.MenuTemplateList[_settings.MenuTemplateIndex].UserBackgroundEnable
                        && !string.IsNullOrEmpty(_settings.MenuTemplateList[_settings.MenuTemplateIndex].UserBackgroungImagePath)
                        && File.Exists(_settings.MenuTemplateList[_settings.MenuTemplateIndex].UserBackgroungImagePath))
                        MenuTemplatePreviewBgr = new Bitmap(_settings.MenuTemplateList[_settings.MenuTemplateIndex].UserBackgroungImagePath);
                    else
                        MenuTemplatePreviewBgr = AspectIndex == 0
                                ? new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, _settings.MenuTemplateList[_settings.MenuTemplateIndex].BackgroundImagePath))
                                : new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, _settings.MenuTemplateList[_settings.MenuTemplateIndex].BackgroundImagePath4To3));
                    break;
                case DVDMenuTemplateType.No:
                    // Both properties receive the same bitmap instance, chosen by aspect.
                    MenuTemplatePreview = MenuTemplatePreviewBgr = AspectIndex == 0
                            ? new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, "no_menu_min.jpg"))
                            : new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, "no_menu4To3_min.jpg"));
                    break;
                default:
                    MenuTemplatePreviewBgr = AspectIndex == 0 
                        ? new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, _settings.MenuTemplateList[_settings.MenuTemplateIndex].BackgroundImagePath))
                        : new Bitmap(Path.Combine(DVDMenuTemplate.DVDMenuImagesPath, _settings.MenuTemplateList[_settings.MenuTemplateIndex].BackgroundImagePath4To3));
                    break;
            }

            OnPropertyChanged(MenuTemplatePreviewString);
            OnPropertyChanged(MenuTemplatePreviewBgrString);

            // The title is retrimmed after every preview change because the template's font and
            // width limit may differ.
            TrimDVDTitle();
        }

        private void TrimDVDTitle()
        {
            // Widescreen uses 0.703125 for both the font and the width limit. For 4:3, the font
            // factor is 0.9375 × 0.75 = 0.703125, the same value, while the width factor is
            // 0.703125 × 0.75 = 0.52734375. For example, MaxTextWidth 400 allows 281.25 in 16:9
            // but about 210.94 in 4:3, and font size 40 becomes emSize 28.125.
            double scaleImage = 0.703125;
            double scale720X576To131X74imageAspectRatio = 0.75;

            double scaleImage4to3with99mmWidth = 0.703125;
            double scale720X576To99X74ImageAspectRation = 0.9375;

            double textFactor = _settings.IsWideScreen
                                ? scaleImage
                                : scale720X576To99X74ImageAspectRation * scale720X576To131X74imageAspectRatio;

            double textMaxWidthFactor = _settings.IsWideScreen
                                        ? scaleImage
                                        : scaleImage4to3with99mmWidth * scale720X576To131X74imageAspectRatio;

            // The name is read before the 70-character cut, so the first measurement uses the full
            // name.
            string text = _settings.DiscName;
            var FontFamily = _settings.MenuTemplateList[_settings.MenuTemplateIndex].Title.TextRect.Font.FontFamily;
            var Italic = _settings.MenuTemplateList[_settings.MenuTemplateIndex].Title.TextRect.Font.Italic
                             ? System.Windows.FontStyles.Italic
                             : System.Windows.FontStyles.Normal;
            var Bold = _settings.MenuTemplateList[_settings.MenuTemplateIndex].Title.TextRect.Font.Bold
                           ? System.Windows.FontWeights.Bold
                           : System.Windows.FontWeights.Regular;
            double emSize = _settings.MenuTemplateList[_settings.MenuTemplateIndex].Title.TextRect.Font.FontSize * textFactor;
            // A null disc name skips measuring and trimming entirely.
            if (_settings.DiscName != null)
            {
                var formattedText = new System.Windows.Media.FormattedText(
                                                        text,
                                                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                                        System.Windows.FlowDirection.LeftToRight,
                                                        new System.Windows.Media.Typeface(FontFamily, Italic, Bold, FontStretches.Normal),
                                                        emSize,
                                                        System.Windows.Media.Brushes.Black);


                if (_settings.DiscName.Length > 70)
                {
                    _settings.DiscName = _settings.DiscName.Substring(0, 70);
                }

                var maxTextWidth = _settings.MenuTemplateList[_settings.MenuTemplateIndex].Title.MaxTextWidth * textMaxWidthFactor;
                // Trimming starts at 85% of the limit and continues until the width drops below
                // 90%, so at least one character is removed once the loop starts. For example,
                // with a limit of 200, a width of 175 triggers it and the loop stops below 180. A
                // limit of 0 disables trimming.
                if (formattedText.Width >= maxTextWidth * 0.85 && maxTextWidth != 0)
                {
                    do
                    {
                        string discName = _settings.DiscName;
                        // An empty name is not shortened further. Its measured width of zero is
                        // below any positive limit, so the loop ends.
                        if (discName != string.Empty)
                        {
                            _settings.DiscName = discName.Substring(0, discName.Length - 1);
                        }
                        formattedText = new System.Windows.Media.FormattedText(
                                            _settings.DiscName,
                                            System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                            System.Windows.FlowDirection.LeftToRight,
                                            new System.Windows.Media.Typeface(FontFamily, Italic, Bold, FontStretches.Normal),
                                            emSize,
                                            System.Windows.Media.Brushes.Black);
                    } while (formattedText.Width >= maxTextWidth * 0.9);

                    // The trimmed name is written back through DiscName so that its change is
                    // announced.
                    DiscName = _settings.DiscName;
                }
            }
        }

        void DVDPropertiesViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any DiscName change, including those from StartProcess and EditDVDMenuTemplate,
            // re-runs the trim.
            if (e.PropertyName == DiscNameString)
                TrimDVDTitle();
        }

        #endregion
    }
}
