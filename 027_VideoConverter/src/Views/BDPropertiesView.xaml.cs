using Dravoto.CustomControls;
using System.Windows;

namespace VideoConverter.Views
{
    public partial class BDPropertiesView : NonRectWindow
    {
        public BDPropertiesView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }
    }
}
