/*
 * Gives the title, message and OK caption of the window telling that the super sale pack was
 * activated. The texts are the activation messages, read once in the constructor.
 */
using Common;

namespace Monetization.Services.TextProviders.PackInstalled
{
    using Monetization.Resources;

    public class SuperSalePackInstalledTextProvider : IPackInstalledTextProvider
    {
        public SuperSalePackInstalledTextProvider()
        {
            PackInstalledWindowText = Monetization.MsgSuperSalePackActivatedText;
            PackInstalledWindowTitle = Monetization.MsgSuperSalePackActivatedTitle;
            PackInstalledButtonText = QuavaLia.OK;
        }

        public string PackInstalledWindowTitle { get; }
        public string PackInstalledWindowText { get; }
        public string PackInstalledButtonText { get; }
    }
}
