/*
 * Gives the title, message and button caption of the window shown once the mega pack is installed,
 * all fixed at construction.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class MegaPackInstalledTextProvider : IPackInstalledTextProvider
    {
        public MegaPackInstalledTextProvider()
        {
            PackInstalledWindowText = Monetization.FVCMegaPackInstalledWindowText;
            PackInstalledWindowTitle = Monetization.FVCMegaPackInstalledWindowTitle;
            // Uses a dedicated success caption instead of the plain OK that most other
            // installed-pack windows use.
            PackInstalledButtonText = QuavaLia.MegaPackInstalledSuccessButton;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
