/*
 * Code-behind that stops key presses in the key text box while the view model's EnterKeyViewModel
 * disallows them, by marking the preview key events as handled.
 */
namespace Monetization.Views
{
    using System.Windows;
    using System.Windows.Input;
    using Monetization.ViewModels;

    public partial class InstallPackWideMainViewWithSurveyAfterInstall
    {
        public InstallPackWideMainViewWithSurveyAfterInstall()
        {
            this.InitializeComponent();

            this.EnterKeyStateControl.tbKey.PreviewKeyDown += this.TbKeyOnPreviewKeyDown;
            // Key-up goes to the same handler, so releases are swallowed under the same rule as
            // presses.
            this.EnterKeyStateControl.tbKey.PreviewKeyUp += this.TbKeyOnPreviewKeyDown;
        }

        private void TbKeyOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // When the DataContext is not an IPackStateViewModel, both key events pass through
            // unchanged.
            if (this.DataContext is IPackStateViewModel packStateViewModel && !packStateViewModel.EnterKeyViewModel.AllowPressKey)
            {
                keyEventArgs.Handled = true;
            }
        }

        private void AnimalWrappedWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
