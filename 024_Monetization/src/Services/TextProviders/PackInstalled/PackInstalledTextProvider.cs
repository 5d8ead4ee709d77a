/*
 * Builds installed-pack window texts for any pack by name. The title and message templates get
 * every %PackName% replaced with packName, so "X" turns "%PackName%" into "X". A null packName
 * removes the placeholder, and the button shows OK.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class PackInstalledTextProvider : IPackInstalledTextProvider
    {
        public PackInstalledTextProvider(string packName)
        {
            PackInstalledWindowTitle = Monetization.PackInstalledWindowTitle.Replace("%PackName%", packName);
            PackInstalledWindowText = Monetization.PackInstalledWindowText.Replace("%PackName%", packName);
            PackInstalledButtonText = QuavaLia.OK;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
