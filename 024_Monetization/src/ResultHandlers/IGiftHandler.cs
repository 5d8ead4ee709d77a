/*
 * Receives a gift dialog's continue and shown results.
 */
namespace Monetization.ResultHandlers
{
    public interface IGiftHandler
    {
        void HandleContinue();

        void HandleShown();
    }
}
