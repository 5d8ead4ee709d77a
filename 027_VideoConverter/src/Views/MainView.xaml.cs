using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using Dravoto.CustomControls;
using VideoConverter.ViewModels;

namespace VideoConverter.Views
{
    /// <summary>
    /// The main window: owner of the dialogs, and the source of disc-arrival notices for the burn managers.
    /// </summary>
    public partial class MainView
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVTYP_VOLUME = 2;

        public static MainView _MainView;

        public static bool CancelOperation;

        public MainView()
        {
            InitializeComponent();

            _MainView = this;
            Style = (Style)TryFindResource("MyWindowStyle");
            SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
            DataContextChanged += (s, e) => ((MainViewModel)e.NewValue).PropertyChanged += (model, args) =>
            {
                if (args.PropertyName == "HelpMenu")
                    ShowHowTo(((MainViewModel)model).HelpMenu);
            };
        }

        /// <summary>
        /// The drive letter ("E:") of a disc that was inserted.
        /// </summary>
        public event Action<string> DiscArrival;

        public void UpdateJoinProperties()
        {
            (DataContext as MainViewModel)?.UpdateJoinProperties();
        }

        /// <summary>
        /// Opens the selected row's title for editing, as the row's pencil button does.
        /// </summary>
        internal void RenameSelectedTrack()
        {
            DependencyObject element = lstTracks.ItemContainerGenerator.ContainerFromItem(lstTracks.SelectedItem);
            while (element != null && !(element is TrackListBoxItem))
                element = VisualTreeHelper.GetChildrenCount(element) > 0 ? VisualTreeHelper.GetChild(element, 0) : null;
            var row = element as TrackListBoxItem;
            if (row != null && row.pencil.IsVisible)
                row.pencil.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        // Dropped files, or a dropped address, join the list.
        private void OnDrop(object sender, DragEventArgs e)
        {
            var paths = e.Data.GetData(DataFormats.FileDrop) as string[] ?? new[] { e.Data.GetData(DataFormats.Text) as string };
            ((MainViewModel)DataContext).AddFiles(paths);
        }

        // The favourites bar: a format button chooses its format, as the format chooser does; its star marks the format as a favourite.
        private void FavouriteFormatLoaded(object sender, RoutedEventArgs e)
        {
            var button = (FavouritesButton)sender;
            button.IsFavourite = ((MainViewModel)DataContext).FavouriteFormats.Contains((string)button.Content);
        }

        private void FavouriteFormatClick(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)DataContext).ChooseFormat((string)((FavouritesButton)sender).Content);
        }

        private void FavouriteFormatChanged(object sender, RoutedEventArgs e)
        {
            var button = (FavouritesButton)sender;
            ((MainViewModel)DataContext).SetFavourite((string)button.Content, button.IsFavourite);
        }

        // The how-to categories are read in the background; the menu shows them once they are in.
        private void ShowHowTo(HelpMenuViewModel helpMenu)
        {
            helpMenu.HowToMenuItemsLoaded += menu => Dispatcher.BeginInvoke(new Action(() => mnHowTo.ItemsSource = menu.HowToCategories));
            if (helpMenu.IsHowToLoaded)
                mnHowTo.ItemsSource = helpMenu.HowToCategories;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE && wParam.ToInt32() == DBT_DEVICEARRIVAL && lParam != IntPtr.Zero
                && Marshal.ReadInt32(lParam, 4) == DBT_DEVTYP_VOLUME)
            {
                // DEV_BROADCAST_VOLUME: size, device type, reserved, unit mask (one bit per drive letter)
                var unitMask = Marshal.ReadInt32(lParam, 12);
                for (var i = 0; i < 26; i++)
                {
                    if ((unitMask & (1 << i)) != 0)
                    {
                        DiscArrival?.Invoke((char)('A' + i) + ":");
                    }
                }
            }
            return IntPtr.Zero;
        }
    }
}
