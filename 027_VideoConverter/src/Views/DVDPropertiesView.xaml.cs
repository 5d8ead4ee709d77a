using Dravoto.CustomControls;
using System.Windows;

namespace VideoConverter.Views
{
    public partial class DVDPropertiesView : NonRectWindow
    {
        public DVDPropertiesView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }
    }
}
