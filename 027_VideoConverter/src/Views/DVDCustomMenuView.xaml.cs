using Dravoto.CustomControls;
using System.Windows;

namespace VideoConverter.Views
{
    public partial class DVDCustomMenuView : NonRectWindow
    {
        public DVDCustomMenuView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
