/*
 * Returns the in-app payment window title for the KingLevel pack from the Monetization resource
 * strings.
 */
using Monetization.Resources;

namespace Monetization.Services.TextProviders.InApp
{
    public class KingLevelInAppPaymentTextProvider : IInAppPaymentTextProvider
    {
        public string Title
        {
            get { return Resources.Monetization.FVCInstallDravotoVideoConverterGoldPack; }
        }
    }
}
