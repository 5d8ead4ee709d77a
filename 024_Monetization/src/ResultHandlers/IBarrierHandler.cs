/*
 * Receives a barrier's accept and shown results, plus close through ICloseHandler.
 */
namespace Monetization.ResultHandlers
{
    public interface IBarrierHandler : ICloseHandler
    {
        void HandleAccept();

        void HandleShown();
    }
}
