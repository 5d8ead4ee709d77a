/*
 * Supplies two texts for the wait for a key, both reread from resources on each access.
 */
namespace Monetization.Services.TextProviders
{
    public class WaitingKeyTextProvider : IWaitingKeyTextProvider
    {
        public string TryingToActivateText => Resources.Monetization.WaitingKeyTryingToActivateText;
        public string KeyHasBeenSentText => Resources.Monetization.WaitingKeyKeyHasBeenSentText;

    }
}
