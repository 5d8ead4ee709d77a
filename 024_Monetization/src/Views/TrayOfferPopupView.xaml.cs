/*
 * Places a topmost notification popup in the bottom-right corner of the desktop work area, 10
 * pixels in from each edge. When one build configuration toggle is enabled, it narrows the layout
 * and replaces the title text and image.
 */
using System;
using System.Windows;
using Common.Views;
using Toggling;

namespace Monetization.Views
{
    public partial class TrayOfferPopupView : INotificationView
    {
        private readonly int _widthMargin = 10;
        private readonly int _heightMargin = 10;

        public TrayOfferPopupView()
        {
            InitializeComponent();
            var workArea = SystemParameters.WorkArea;
            // Adding WorkArea.Left and WorkArea.Top covers work areas that do not start at zero;
            // for example, width 1920, popup width 300 and a left edge of 0 give Left 1610.
            Left = workArea.Width  - Width  - _widthMargin  + SystemParameters.WorkArea.Left;
            Top  = workArea.Height - Height - _heightMargin + SystemParameters.WorkArea.Top;
            Topmost = true;

            if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
            {
                // The window, border and button widths change together, so the narrower layout
                // stays consistent.
                Width = 219;
                MainBorder.Width = 209;
                SpeedUpButton.Width = 178;
                TitleLabel.Content = "Dravoto Video Downloader";
                TitleImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../Images/ic-small-fvd.png",UriKind.Relative));
            }
        }
    }
}
