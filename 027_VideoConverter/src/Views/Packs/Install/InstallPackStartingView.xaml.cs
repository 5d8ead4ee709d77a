using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackStartingView.xaml
    /// </summary>
    public partial class InstallPackStartingView : UserControl
    {
        public InstallPackStartingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rejects input containing any non-digit. Paste is not filtered here.
        /// </summary>
        void PassDigitsOnly(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// Space does not raise text input, so it has to be blocked on key down.
        /// </summary>
        void ForbidSpaces(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }
    }
}
