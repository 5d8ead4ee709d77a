/*
 * Creates a pack-activation notification dialog shower for the given pack-installed texts.
 */
using Common.DravotoDialogs;
using Monetization.Services.TextProviders.PackInstalled;

namespace Monetization.Services
{
    public class NotifyDialogShowerFactory : INotifyDialogShowerFactory
    {
        public INotifyDialogShower CreateNotifyDialogShower( IPackInstalledTextProvider textProvider )
        {
            return new PackActivationNotifyDialogShower( textProvider );
        }
    }
}
