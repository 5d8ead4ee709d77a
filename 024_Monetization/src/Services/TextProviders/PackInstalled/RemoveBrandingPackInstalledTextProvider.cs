/*
 * Gives the title, message and OK button caption of the window that confirms the remove branding
 * pack installation, each read from resources once in the constructor.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class RemoveBrandingPackInstalledTextProvider : IPackInstalledTextProvider
    {
        public RemoveBrandingPackInstalledTextProvider()
        {
            PackInstalledWindowTitle = Monetization.FVCRemoveBrandingPackInstalled;
            PackInstalledWindowText = Monetization.FVCRemoveBrandingPackWasInstalledSuccessfully;
            PackInstalledButtonText = QuavaLia.OK;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
