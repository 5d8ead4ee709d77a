/*
 * Code-behind for a NonRectWindow dialog. After loading its XAML, it sets its Style to the
 * resource found under MyWindowStyle, or to null when no such resource is found.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using Dravoto.CustomControls;

namespace Common
{
    public partial class DravotoDialogView : NonRectWindow
    {
        public DravotoDialogView()
        {
            InitializeComponent();
            this.Style = (Style)TryFindResource("MyWindowStyle");
        }
    
 }
}
