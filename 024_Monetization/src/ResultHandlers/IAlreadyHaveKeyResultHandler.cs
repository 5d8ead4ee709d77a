/*
 * Receives the already-have-key dialog's results: key edits, acceptance, cancel and reactivation
 * requests.
 */
namespace Monetization.ResultHandlers
{
    public interface IAlreadyHaveKeyResultHandler
    {
        // Key
        void HandleKeyChanged(string key);

        void HandleEnteredKeyAccept(string key);

        void HandleCancel();

        void HandleReactivateKey(string key);
    }
}
