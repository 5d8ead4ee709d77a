/*
 * Each method returns the concrete type T, letting ShouldSend, CancelSend and Freeze calls chain
 * without casts.
 */
using GoCartMonad;

namespace GAnalytics.Parameters
{
    public interface IOnceSendParameter<out T> where T : IOnceSendParameter<T>
    {
        T ShouldSend();
        T CancelSend();
        T Freeze();
        Maybe<IParameter> Value { get; }
    }
}
