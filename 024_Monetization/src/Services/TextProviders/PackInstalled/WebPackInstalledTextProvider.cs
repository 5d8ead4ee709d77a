/*
 * Gives the title, message and button caption shown after the web pack is installed. The button
 * reuses the mega pack success caption rather than OK.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class WebPackInstalledTextProvider : IPackInstalledTextProvider
    {
        public WebPackInstalledTextProvider()
        {
            PackInstalledWindowText = Monetization.FVCWebPackWasInstalledSuccessfully;
            PackInstalledWindowTitle = Monetization.FVCWebPackInstalled;
            PackInstalledButtonText = QuavaLia.MegaPackInstalledSuccessButton;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
