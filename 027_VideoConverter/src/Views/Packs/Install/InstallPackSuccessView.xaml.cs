using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackSuccessView.xaml
    /// </summary>
    public partial class InstallPackSuccessView : UserControl
    {
        /// <summary>
        /// Final install screen; it has no code-behind logic.
        /// </summary>
        public InstallPackSuccessView()
        {
            InitializeComponent();
        }
    }
}
