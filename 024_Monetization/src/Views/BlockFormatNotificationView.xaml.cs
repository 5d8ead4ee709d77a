/*
 * Code-behind for a non-rectangular window that loads its XAML, then applies the MyWindowStyle
 * resource as its style.
 */
namespace Monetization.Views
{
    using Dravoto.CustomControls;

    public partial class BlockFormatNotificationView : NonRectWindow
    {
        public BlockFormatNotificationView()
        {
            InitializeComponent();

            Style = (System.Windows.Style)TryFindResource("MyWindowStyle");
        }
    }
}
