/*
 * Code-behind for the wide install-pack window. It blocks key input to the key text box while the
 * view model does not allow pressing keys.
 */
using System.Windows;
using System.Windows.Input;
using Monetization.ViewModels;

namespace Monetization.Views
{
    public partial class InstallPackWideMainView
    {
        public InstallPackWideMainView()
        {
            InitializeComponent();
            EnterKeyStateControl.tbKey.PreviewKeyDown += TbKeyOnPreviewKeyDown;
            // Key up also goes through the blocking handler, so both key down and key up are
            // swallowed while AllowPressKey is false.
            EnterKeyStateControl.tbKey.PreviewKeyUp += TbKeyOnPreviewKeyDown;
        }

        private void TbKeyOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // If the DataContext is not an IPackStateViewModel, every key passes through.
            var model = DataContext as IPackStateViewModel;
            if (model != null && !model.EnterKeyViewModel.AllowPressKey)
            {
                keyEventArgs.Handled = true;
            }
        }

        private void AnimalWrappedWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
