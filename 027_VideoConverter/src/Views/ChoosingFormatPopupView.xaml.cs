using System.Linq;
using System.Windows;
using Dravoto.CustomControls;
using VideoConverter.ViewModels;




namespace VideoConverter.Views
{
    public partial class ChoosingFormatPopupView
    {
        public ChoosingFormatPopupView()
        {
            InitializeComponent();

            Style = (Style)TryFindResource("MyWindowStyle");
            Loaded += WindowLoadedHandle;
            var mainViewModel = (MainViewModel)MainView._MainView.DataContext;
            foreach (var button in ContentPanel.Children.OfType<FavouritesButton>())
                button.IsFavourite = mainViewModel.FavouriteFormats.Contains(button.Name.Substring(3));
            ContentPanel.AddHandler(FavouritesButton.IsFavouritePropertyEvent, new RoutedEventHandler(FavouriteChanged));
        }

        private void WindowLoadedHandle(object sender, RoutedEventArgs e)
        {
            // Screen coordinates of the main view's corner in device-independent units, where the popup is placed to cover it.
            Point topLeftPointTranslated = PresentationSource.FromVisual(MainView._MainView).CompositionTarget.TransformFromDevice.Transform(MainView._MainView.PointToScreen(new Point(0, 0)));

            // Otherwise the popup keeps its default size and place.
            if (Application.Current.MainWindow is MainView mainWindow)
            {
                Width = mainWindow.Width;
                Height = mainWindow.Height;
                Left = topLeftPointTranslated.X;
                Top = topLeftPointTranslated.Y;
            }
        }

        // A format button ("btn" + the format's name) chooses that format; its settings dialog opens over the main window.
        private void FormatButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
            ((MainViewModel)MainView._MainView.DataContext).ChooseFormat(((FrameworkElement)e.OriginalSource).Name.Substring(3));
        }

        // A format button's star marks or unmarks the format as a favourite.
        private void FavouriteChanged(object sender, RoutedEventArgs e)
        {
            var button = (FavouritesButton)e.OriginalSource;
            ((MainViewModel)MainView._MainView.DataContext).SetFavourite(button.Name.Substring(3), button.IsFavourite);
        }
    }
}
