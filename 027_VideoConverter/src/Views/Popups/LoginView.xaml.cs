using System.Windows;
using VideoConverter.ViewModels;

namespace VideoConverter.Views.Popups
{
    /// <summary>
    ///     Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
            DataContextChanged += LoginView_DataContextChanged;
        }

        /// <summary>
        /// Only a LoginOnStartViewModel gets the command; any other data context is ignored. The
        /// command brings this window back to the front after a browser sign-in.
        /// </summary>
        private void LoginView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(((LoginView) sender)?.DataContext is LoginOnStartViewModel viewModel))
                return;

            viewModel.ActivateAppCommand =
                new Common.Commands.DelegateCommand(() => Activate());
        }
    }
}
