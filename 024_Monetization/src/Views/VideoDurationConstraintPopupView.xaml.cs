/*
 * Code-behind for the video duration popup, which applies the MyWindowStyle resource once its
 * markup has loaded.
 */
using System.Windows;
using Dravoto.CustomControls;

namespace Monetization.Views
{
    public partial class VideoDurationConstraintPopupView
    {
        public VideoDurationConstraintPopupView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }
    }
}
