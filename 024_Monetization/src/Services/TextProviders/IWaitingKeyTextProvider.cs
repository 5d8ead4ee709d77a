/*
 * Texts shown while waiting for a key: the activation attempt and the key having been sent.
 */
namespace Monetization.Services.TextProviders
{
    public interface IWaitingKeyTextProvider
    {
        string TryingToActivateText { get; }
        string KeyHasBeenSentText { get; }
    }
}
