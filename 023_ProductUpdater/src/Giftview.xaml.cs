/*
 * Code-behind for a topmost popup that places itself near the bottom-right of the work area and
 * closes when its GiftViewModel raises GiftViewClosed; a left click inside runs the view model's
 * StartFvcCommand.
 */
using System.Windows;
using System.Windows.Input;
using ProductUpdater.ViewModels;

namespace ProductUpdater
{
    /// <summary>
    ///     Interaction logic for GiftView.xaml
    /// </summary>
    public partial class GiftView : Window
    {
        private int _widthMargin = 120;
        private int _heightMargin = 10;

        public GiftView()
        {
            InitializeComponent();
            DataContextChanged += GiftView_DataContextChanged;
            var rect = SystemParameters.WorkArea;
            // Adding the work area origin respects a taskbar on the left or top; with a 1920x1040
            // area at 0,0 and a 300x200 window, Left = 1920-300-120 = 1500 and Top = 1040-200-10 =
            // 830.
            Left = rect.Width - Width - _widthMargin + SystemParameters.WorkArea.Left;
            Top = rect.Height - Height - _heightMargin + SystemParameters.WorkArea.Top;
            Topmost = true;
        }

        private void GiftView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var giftViewModel = DataContext as GiftViewModel;
            if (giftViewModel != null)
                giftViewModel.GiftViewClosed += CloseView;
        }

        private void CloseView(object sender, System.EventArgs e)
        {
            Close();
        }

        private void LeftMouseButtonClickedInsidePopup(object sender, MouseButtonEventArgs e)
        {
            var config = DataContext as GiftViewModel;
            config?.StartFvcCommand.Execute(null);
        }
    }
}
