/*
 * Shared close callback extended by the barrier, enter-key and offer handlers.
 */
namespace Monetization.ResultHandlers
{
    public interface ICloseHandler
    {
        void HandleClose();
    }
}
