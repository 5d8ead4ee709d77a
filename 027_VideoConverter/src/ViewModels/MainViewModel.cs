using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Common.Advertising.Pages.ViewModel;
using Common.Models.Packs;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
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

        public MainViewModel(IRegedit regedit, Dictionary<string, SettingsBase> settingsList, IAdvertisingPage updatePage, IPack goldPack,
            IPack subtitlesPack, IPack superSpeedPack)
        {
            Regedit = regedit;
            SettingsList = settingsList;
            UpdatePage = updatePage;
            _goldPack = goldPack;
            _subtitlesPack = subtitlesPack;
            _superSpeedPack = superSpeedPack;

            Regedit.Open(false);
            ReadFromRegistryFavouriteButton(Regedit);
            Regedit.Close();
        }

        public IRegedit Regedit { get; }

        public ObservableCollection<object> Tracks { get; } = new ObservableCollection<object>();

        /// <summary>
        /// The settings of each output, keyed "DVD", "BD", "Apple" (also MP3's presets) and the format names.
        /// </summary>
        public Dictionary<string, SettingsBase> SettingsList { get; }

        /// <summary>
        /// The new-version banner, shown when the update server has a newer version.
        /// </summary>
        public IAdvertisingPage UpdatePage { get; }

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
        /// Asks the update server off the UI thread and shows the banner when there is a newer version.
        /// </summary>
        public async Task CheckForUpdateAsync()
        {
            if (await Task.Run(() => UpdatePage.NeedToShow()))
            {
                UpdatePage.Show();
                IsUpdatePageVisible = true;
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
