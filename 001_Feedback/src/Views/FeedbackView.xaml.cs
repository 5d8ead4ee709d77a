/*
 * Code-behind for the feedback window. It applies a named window style after the markup loads, and
 * forwards the window's Loaded event to the view model, which records the popup as shown.
 */
namespace Feedback.Views {
    using System.Windows;
    using Dravoto.CustomControls;
    using System.Windows.Controls;
    using Feedback.ViewModels;
    
    /// <summary>
    /// Interaction logic for FeedbackView.xaml
    /// </summary>
    public partial class FeedbackView : NonRectWindow {
        public FeedbackView() {
            this.InitializeComponent();
            // If the style resource is not found, TryFindResource returns null and the window is
            // left with no explicit style.
            this.Style = (Style)TryFindResource("MyWindowStyle");
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            (DataContext as FeedbackViewModel)?.WindowLoadedCommand.Execute(null);
        }
    }
}
