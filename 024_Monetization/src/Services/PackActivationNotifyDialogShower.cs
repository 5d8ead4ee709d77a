/*
 * Shows a dialog telling the user that a pack was installed. Its title, text and first button
 * label come from the pack-installed text provider.
 */
using Common;
using Common.DravotoDialogs;
using Monetization.Services.TextProviders.PackInstalled;

namespace Monetization.Services
{
    public class PackActivationNotifyDialogShower : INotifyDialogShower
    {
        public PackActivationNotifyDialogShower( IPackInstalledTextProvider packFormsTextProvider )
        {
            _packFormsTextProvider = packFormsTextProvider;
        }

        public void Show()
        {
            // The provider's button text is the first label; QuavaLia.Yes, QuavaLia.Cancel and
            // QuavaLia.No fill the other three slots.
            var dravotoDialogButtonTextProvider =
                new DravotoDialogButtonTextProvider( _packFormsTextProvider.PackInstalledButtonText,
                    QuavaLia.Yes, QuavaLia.Cancel, QuavaLia.No );

            // A new shower is built on each call, and the dialog's result is not used.
            new DravotoDialogShower( dravotoDialogButtonTextProvider )
                .Show( _packFormsTextProvider.PackInstalledWindowTitle, _packFormsTextProvider.PackInstalledWindowText,
                    DravotoDialogIcon.Okay );
        }

        private readonly IPackInstalledTextProvider _packFormsTextProvider;
    }
}
