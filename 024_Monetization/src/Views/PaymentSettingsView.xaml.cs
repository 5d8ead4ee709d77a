/*
 * Code-behind for the payment settings window: it applies MyWindowStyle and closes with the base
 * animated close when its button is clicked.
 */
using System.Windows;
using Dravoto.CustomControls;

namespace Monetization.Views
{
    public partial class PaymentSettingsView
    {
        public PaymentSettingsView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            base.AnimatedClose();
        }
    }
}
