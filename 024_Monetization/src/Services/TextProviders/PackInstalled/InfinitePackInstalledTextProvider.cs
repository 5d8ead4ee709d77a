/*
 * Gives the title, message and button caption shown after the infinite pack is installed, read
 * once at construction.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class InfinitePackInstalledTextProvider : IPackInstalledTextProvider
    {
        public InfinitePackInstalledTextProvider()
        {
            PackInstalledWindowText = Monetization.FACInfinitePackInstalledWindowText;
            PackInstalledWindowTitle = Monetization.FACInfinitePackInstalledWindowTitle;
            // The button shows the shared OK caption.
            PackInstalledButtonText = QuavaLia.OK;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
