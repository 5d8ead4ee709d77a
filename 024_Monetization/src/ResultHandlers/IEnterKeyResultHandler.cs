/*
 * Receives the enter-key dialog's results: key edits, acceptance, the get-key, reactivate and
 * free-key links, and close.
 */
namespace Monetization.ResultHandlers
{
    public interface IEnterKeyResultHandler : ICloseHandler
    {
        void HandleKeyChanged(string key);

        void HandleEnteredKeyAccept(string key);

        void HandleGetKeyLink();

        void HandleReactivateKeyLink(string key);

        void HandleGetFreeKeyLink(string key);
    }
}
