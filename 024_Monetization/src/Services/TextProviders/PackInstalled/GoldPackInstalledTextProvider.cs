/*
 * Gives the title, message and button caption of the window that confirms the gold pack
 * installation. Each is read from resources once, in the constructor.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class GoldPackInstalledTextProvider : IPackInstalledTextProvider
    {
        public GoldPackInstalledTextProvider()
        {
            PackInstalledWindowTitle = Monetization.FVCGoldPackInstalled;
            PackInstalledWindowText = Monetization.FVCGoldPackWasInstalledSuccessfully;
            // The button caption comes from QuavaLia, not from the pack resources.
            PackInstalledButtonText = QuavaLia.OK;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
