using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackPaymentInfoView.xaml
    /// </summary>
    public partial class InstallPackPaymentInfoView : UserControl
    {
        /// <summary>
        /// Shows the payment text for a pack; it has no logic of its own.
        /// </summary>
        public InstallPackPaymentInfoView()
        {
            InitializeComponent();
        }
    }
}
