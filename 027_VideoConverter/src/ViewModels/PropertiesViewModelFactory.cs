using System.Collections.Generic;
using System.Linq;
using Analytics.Events.FVC;
using Common.Experiments.Tools;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager;
using VideoConverter.Models.Manager.YouTubeUploader;
using VideoConverter.Services;
using VideoConverter.ViewModels.ProgressViewModels;
using VideoConverter.ViewModels.SettingsViewModels;
using VideoConverter.ViewModels.SuperSpeedPack;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// The settings dialog of a chosen format over the program's services: its job's manager, its progress window and the dialog itself.
    /// </summary>
    public class PropertiesViewModelFactory
    {
        private static readonly string[] CellPhoneFormats = { "Sony", "Xbox", "Samsung", "Android", "Apple", "Nokia", "BlackBerry" };

        private readonly AppServices _services;
        private readonly INavigator _navigator;
        private readonly IPrefixProvider _prefixProvider = new PrefixProvider();
        private readonly TempFolderManager _tempFolderManager;

        public PropertiesViewModelFactory(AppServices services, INavigator navigator)
        {
            _services = services;
            _navigator = navigator;
            _tempFolderManager = new TempFolderManager(services.Options);
        }

        /// <summary>
        /// The format's dialog, or null for a format without one (Youtube: the upload has no settings dialog in the tree, so choosing it uploads);
        /// a joined output takes the first track's title.
        /// </summary>
        public ConvertPropertiesViewModel Create(string format, Dictionary<string, SettingsBase> settingsList, IMainModel mainModel, WorkingProject workingProject)
        {
            JoinSettings.Instance.Title = Track.Tracks.FirstOrDefault()?.Title;
            switch (settingsList[format])
            {
                case DVDSettings dvd:
                    return CreateDVD(dvd, mainModel);
                case BDSettings bd:
                    return CreateBD(bd, mainModel, workingProject);
                case HTML5Settings html5:
                    return CreateHTML5(html5, mainModel, workingProject);
                case YouTubeSettings youTube:
                    Upload(youTube, mainModel);
                    return null;
                case FormatSettings settings:
                    return CellPhoneFormats.Contains(format)
                        ? CreateCellPhone(settings, mainModel, workingProject)
                        : CreateChooseFormat(format, settings, new SettingsProvider(settingsList), mainModel, workingProject);
                default:
                    return null;
            }
        }

        private ConvertPropertiesViewModel CreateDVD(DVDSettings settings, IMainModel mainModel)
        {
            var manager = new DVDBurnManager(settings, _services.Options, NeedToAddBranding, _tempFolderManager, _services.LogoJoiner, _services.WatermarkService,
                _services.EnvironmentProvider, _services.ApplicationSettings, _services.CreateDownloader(settings));
            return new DVDPropertiesViewModel(settings, manager, Progress(manager, settings, mainModel), _services.Regedit, RemoveBranding, null,
                _services.Options, _tempFolderManager, _navigator, _services.Analytics, _services.SellingWizardsManager, GoldPack, null, _prefixProvider, null);
        }

        private ConvertPropertiesViewModel CreateBD(BDSettings settings, IMainModel mainModel, WorkingProject workingProject)
        {
            var manager = new BDBurnManager(settings, _services.Options, NeedToAddBranding, _tempFolderManager, _services.LogoJoiner, _services.WatermarkService,
                _services.EnvironmentProvider, _services.ApplicationSettings, _services.CreateDownloader(settings));
            return new BDPropertiesViewModel(settings, manager, Progress(manager, settings, mainModel), _services.Regedit, RemoveBranding, null, workingProject,
                _services.Options, _tempFolderManager, _navigator, _services.Analytics, _services.SellingWizardsManager, GoldPack, null, _prefixProvider, null);
        }

        private ConvertPropertiesViewModel CreateHTML5(HTML5Settings settings, IMainModel mainModel, WorkingProject workingProject)
        {
            var manager = new HTML5Manager(settings, _services.Options, NeedToAddBranding, _tempFolderManager, _services.LogoJoiner, _services.WatermarkService,
                _services.EnvironmentProvider, _services.ApplicationSettings, IsBusiness, null, _services.DialogShower, _services.CreateDownloader(settings));
            return new HTML5SettingsViewModel(settings, manager, Progress(manager, settings, mainModel), _services.Regedit, RemoveBranding, null, null,
                workingProject, _services.Options, _tempFolderManager, new ConversionTimeEstimator(), _navigator, _services.Analytics, _services.SellingWizardsManager, GoldPack, null,
                _prefixProvider, null);
        }

        private ConvertPropertiesViewModel CreateCellPhone(FormatSettings settings, IMainModel mainModel, WorkingProject workingProject)
        {
            var manager = CreateConvertManager(settings);
            return new CellPhonePropertiesViewModel(settings, manager, Progress(manager, settings, mainModel), _services.Regedit, RemoveBranding, null, null,
                workingProject, _services.Options, _tempFolderManager, new ConversionTimeEstimator(), _navigator, _services.Analytics, _services.SellingWizardsManager, GoldPack, null,
                _prefixProvider, null);
        }

        private ConvertPropertiesViewModel CreateChooseFormat(string format, FormatSettings settings, SettingsProvider settingsProvider, IMainModel mainModel,
            WorkingProject workingProject)
        {
            var manager = CreateConvertManager(settings);
            return new ChooseFormatPropertiesViewModel(settings, manager, Progress(manager, settings, mainModel), _services.Regedit, RemoveBranding, null, null,
                workingProject, _services.Options, _tempFolderManager, new ConversionTimeEstimator(), _navigator, _services.Analytics, _services.SellingWizardsManager, GoldPack, null,
                settingsProvider) { SelectedFormat = format };
        }

        /// <summary>
        /// Signs in to YouTube, uploads the list and shows the job's progress window.
        /// </summary>
        private void Upload(YouTubeSettings settings, IMainModel mainModel)
        {
            if (URLPlayListTrack.PutVideosInPlace(Track.Tracks))
                _services.Analytics.HandleEvent(new FvcStartPlaylistDownloadEvent());
            var manager = new UploadManager(settings, _services.LogoJoiner, _services.WatermarkService, _services.Options, NeedToAddBranding, _tempFolderManager,
                _services.EnvironmentProvider, _services.ApplicationSettings, _services.CreateDownloader(settings));
            if (manager.NewYoutubeLogin() != YouTubeLoginResult.OK || !manager.Upload())
            {
                _tempFolderManager.DeleteTempFolder();
                return;
            }
            Progress(manager, settings, mainModel).ShowProgress();
        }

        // the job's manager; Apple's (FormatMP4Settings) adds its outputs to iTunes when asked
        private ConvertManager CreateConvertManager(FormatSettings settings)
        {
            if (settings is FormatMP4Settings mp4Settings)
                return new ConvertMP4Manager(mp4Settings, _services.Options, NeedToAddBranding, _tempFolderManager, _services.LogoJoiner, _services.WatermarkService,
                    _services.EnvironmentProvider, IsBusiness, null, _services.ApplicationSettings, _services.DialogShower, _services.CreateDownloader(settings));
            return new ConvertManager(settings, _services.Options, NeedToAddBranding, _tempFolderManager, _services.LogoJoiner, _services.WatermarkService,
                _services.EnvironmentProvider, _services.ApplicationSettings, IsBusiness, null, _services.DialogShower, _services.CreateDownloader(settings));
        }

        // the progress window of the dialog's job; the feedback condition hears the job's start
        private IConversionProgressUiService Progress(ProcessManagerBase manager, SettingsBase settings, IMainModel mainModel)
        {
            new ConvertManagerEventsHandler(manager, _services.FeedbackDisplayCondition).Subscribe();
            return new ConversionProgressUiService(() => new ConversionSuperSpeedPackProgressViewModel(manager, _services.Options,
                new SuperSpeedPackProgressViewModel(mainModel.InstallSuperSpeedPack), settings, _services.DialogShower, new PaymentParametersBuilder(), null,
                _services.Analytics, _navigator, _services.SellingWizardsManager, _services.Options.CultureInfo, null, null, null, _services.PackRegistry) { ConversionTimeEstimator = new ConversionTimeEstimator() });
        }

        private bool NeedToAddBranding()
        {
            return !_services.LicenseManagers.RemoveBrandingLicenseManager.EnsureLicenseIsValid();
        }

        private bool IsBusiness => _services.BusinessLicenseManager.EnsureLicenseIsValid();

        private RemoveBrandingVisibilityProvider RemoveBranding => new RemoveBrandingVisibilityProvider(NeedToAddBranding);

        private Common.Tools.License.ILicenseManager GoldPack => _services.LicenseManagers.GoldPackLicenseManager;
    }
}
