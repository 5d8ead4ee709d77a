/*
 * Gives the payment settings view one lazily created command that hands a support mailto link to
 * Process.Start, which leaves it to the system's registered mail handler.
 */
using System.Diagnostics;
using System.Windows.Input;
using Common.Commands;

namespace Monetization.ViewModels
{
    public class PaymentSettingsViewModel : ViewModelBase
    {
        private ICommand _supportEmailClickCommand;

        public ICommand SupportEmailClickCommand => _supportEmailClickCommand ?? (_supportEmailClickCommand = new DelegateCommand(OpenSupportMailLink)); 

        private void OpenSupportMailLink()
        {
            Process.Start("mailto:support@vendor.example");
        }
    }
}
