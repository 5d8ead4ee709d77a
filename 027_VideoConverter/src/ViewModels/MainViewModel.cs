using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Advertising.Pages.ViewModel;
using Common;
using Common.Models.Packs;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels.TrackViewModels;
using VideoConverter.Views;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// The main window's model: the track list, the chosen format's settings, the favourite format buttons and the packs' install entries.
    /// </summary>
    public class MainViewModel : ViewModelBase, IMainModel
    {
        private const string FavouriteKeyPrefix = "Favourite";

        /// <summary>
        /// Image extensions (upper case, no dot) a slideshow takes.
        /// </summary>
        public static readonly string[] PhotoExtensions = { "JPG", "JPEG", "BMP", "PNG", "GIF", "TIF", "TIFF" };

        /// <summary>
        /// The formats that have a button in the format chooser, in its order.
        /// </summary>
        public static readonly string[] FormatNames =
        {
            "AVI", "WMV", "Youtube", "DVD", "MP4", "MP3", "MPG", "3GP", "MKV", "FLV", "Sony", "Xbox", "Samsung",
            "Android", "Apple", "BD", "SWF", "HTML5", "Nokia", "BlackBerry"
        };

        private readonly IPack _goldPack;
        private readonly IPack _subtitlesPack;
        private readonly IPack _superSpeedPack;
        private bool _isUpdatePageVisible;
        private readonly TrackViewModelFactory _trackViewModelFactory;
        private HelpMenuViewModel _helpMenu;

        public MainViewModel(IRegedit regedit, Dictionary<string, SettingsBase> settingsList, IAdvertisingPage updatePage, IPack goldPack,
            IPack subtitlesPack, IPack superSpeedPack, TrackViewModelFactory trackViewModelFactory = null)
        {
            _trackViewModelFactory = trackViewModelFactory;
            Regedit = regedit;
            SettingsList = settingsList;
            UpdatePage = updatePage;
            _goldPack = goldPack;
            _subtitlesPack = subtitlesPack;
            _superSpeedPack = superSpeedPack;

            lock (Regedit)
            {
                Regedit.Open(false);
                ReadFromRegistryFavouriteButton(Regedit);
                Regedit.Close();
            }
            WorkingProject = new WorkingProject(this);
            WorkingProject.LoadOutputFolders(Regedit);
        }

        public IRegedit Regedit { get; }

        /// <summary>
        /// The main window's title: the program's name.
        /// </summary>
        public string Title => ApplicationSettings.Instance.CurrentApplication;

        public ObservableCollection<object> Tracks { get; } = new ObservableCollection<object>();

        /// <summary>
        /// The session, saved when a job starts or a row is renamed and restored after a crash; the settings dialogs are handed it.
        /// </summary>
        public WorkingProject WorkingProject { get; }

        /// <summary>
        /// Parses the addresses added to the list.
        /// </summary>
        public ParseManager ParseManager { get; set; } = new ParseManager();

        /// <summary>
        /// A file was opened as a video or audio track: it joins the list and the converter's tracks.
        /// </summary>
        public void TrackOpenedEvent(Track track)
        {
            var row = _trackViewModelFactory.Create(track);
            row.Deleted += (sender, e) => Tracks.Remove(row);
            Tracks.Add(row);
            Track.Tracks.Add(track);
        }

        public void PhotoProjectOpenedEvent(SlideShowTrack track)
        {
            TrackOpenedEvent(track);
        }

        public void DVDProjectOpenedEvent(DVDTitleTrack track)
        {
            TrackOpenedEvent(track);
        }

        public void URLOpenedEvent(URLTrackBase track)
        {
            TrackOpenedEvent(track);
        }

        /// <summary>
        /// Files or addresses dropped on the window or pasted (Edit > Paste) join the list by their kind.
        /// </summary>
        public void AddFiles(IEnumerable<string> paths)
        {
            new AdderFromFiles().AddFiles(paths, TrackOpenedEvent, PhotoProjectOpenedEvent, URLOpenedEvent, ParseManager);
        }

        /// <summary>
        /// Edit > Remove all: each row deletes its track.
        /// </summary>
        public void RemoveAllTracks()
        {
            foreach (var row in Tracks.OfType<TrackViewModel>().ToList())
                row.DeleteCommand.Execute(null);
        }

        /// <summary>
        /// Hands the list's tracks, in the list's order, to the converter (Track.Tracks) before a conversion or a save reads them.
        /// </summary>
        public void AddTracksToConverter()
        {
            var tracks = Tracks.OfType<TrackViewModel>().Select(row => row.Track).ToList();
            Track.Tracks.Clear();
            Track.Tracks.AddRange(tracks);
        }

        /// <summary>
        /// A format button was chosen: the format becomes SettingsBase.CurrentFormat, which the conversion and the project read, and its settings dialog opens when the list has a track.
        /// </summary>
        public void ChooseFormat(string format)
        {
            SettingsBase.CurrentFormat = format;
            SettingsBase settings;
            SettingsList.TryGetValue(format, out settings);
            if (settings != null && Track.Tracks.Count > 0)
                PropertiesViewModelFactory?.Create(format, SettingsList, this, WorkingProject)?.ShowProperties();
        }

        /// <summary>
        /// Creates the chosen format's settings dialog; the start sets it.
        /// </summary>
        public PropertiesViewModelFactory PropertiesViewModelFactory { get; set; }

        /// <summary>
        /// The settings of each output, keyed "DVD", "BD", "Apple" (also MP3's presets) and the format names.
        /// </summary>
        public Dictionary<string, SettingsBase> SettingsList { get; }

        /// <summary>
        /// The banner pages: the new-version banner, shown when the update server has a newer version, then the packs' banners.
        /// </summary>
        public IAdvertisingPage UpdatePage { get; }

        /// <summary>
        /// The Help menu; it takes this model, so the start sets it after creating both.
        /// </summary>
        public HelpMenuViewModel HelpMenu
        {
            get { return _helpMenu; }
            set
            {
                _helpMenu = value;
                OnPropertyChanged("HelpMenu");
            }
        }

        public bool IsUpdatePageVisible
        {
            get { return _isUpdatePageVisible; }
            private set
            {
                _isUpdatePageVisible = value;
                OnPropertyChanged("IsUpdatePageVisible");
            }
        }

        /// <summary>
        /// The format names whose buttons are marked as favourites.
        /// </summary>
        public ObservableCollection<string> FavouriteFormats { get; } = new ObservableCollection<string>();

        public void ReadFromRegistryFavouriteButton(IRegedit regedit)
        {
            FavouriteFormats.Clear();
            foreach (var format in FormatNames)
            {
                if (regedit.GetValue(FavouriteKeyPrefix + format, false))
                {
                    FavouriteFormats.Add(format);
                }
            }
        }

        public void WriteToRegistryFavouriteButton(IRegedit regedit)
        {
            foreach (var format in FormatNames)
            {
                regedit.SetValue(FavouriteKeyPrefix + format, FavouriteFormats.Contains(format));
            }
        }

        /// <summary>
        /// A format button's star was toggled: the favourites are saved at once.
        /// </summary>
        public void SetFavourite(string format, bool isFavourite)
        {
            FavouriteFormats.Remove(format);
            if (isFavourite)
                FavouriteFormats.Add(format);
            lock (Regedit)
            {
                Regedit.Open(true);
                WriteToRegistryFavouriteButton(Regedit);
                Regedit.Close();
            }
        }

        /// <summary>
        /// Asks off the UI thread whether a banner page needs showing (the update server first) and shows the first that does;
        /// a page asking to be shown again (a licence changed) is chosen the same way, and the banner hides when none is left.
        /// </summary>
        public async Task CheckForUpdateAsync()
        {
            if (await Task.Run(() => UpdatePage.NeedToShow()))
            {
                UpdatePage.Show();
                IsUpdatePageVisible = true;
            }
            else if (IsUpdatePageVisible)
            {
                UpdatePage.UnShow();
                IsUpdatePageVisible = false;
            }
        }

        /// <summary>
        /// Tells the bindings that the joined output (duration, size) changed.
        /// </summary>
        public void UpdateJoinProperties()
        {
            OnPropertyChanged(null);
        }

        public void InstallGoldPack(string source)
        {
            _goldPack.Install(source, MainView._MainView);
        }

        public void InstallSubtitlePack()
        {
            _subtitlesPack.Install("From menu", MainView._MainView);
        }

        public void InstallSuperSpeedPack()
        {
            _superSpeedPack.Install("From menu", MainView._MainView);
        }
    }
}
