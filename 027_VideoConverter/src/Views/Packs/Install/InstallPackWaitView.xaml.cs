using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackWaitView.xaml
    /// </summary>
    public partial class InstallPackWaitView : UserControl
    {
        /// <summary>
        /// Busy screen while a pack installs; the animation is defined in XAML.
        /// </summary>
        public InstallPackWaitView()
        {
            InitializeComponent();
        }
    }
}
