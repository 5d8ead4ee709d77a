namespace Feedback.Views {
    using System.Windows;
    using Dravoto.CustomControls;
    using System.Windows.Controls;
    
    /// <summary>
    /// Interaction logic for FeedbackView.xaml
    /// </summary>
    public partial class FeedbackView : NonRectWindow {
        public FeedbackView() {
            this.InitializeComponent();
            // Applied after InitializeComponent so the found style replaces any set in XAML; a
            // null result clears the style.
            this.Style = (Style)TryFindResource("MyWindowStyle");
        }
    }
}
