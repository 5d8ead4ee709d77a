/*
 * Wraps a System.Timers timer with start, stop, an enabled flag and the Elapsed event.
 */
namespace Monetization.Services
{
    public interface ITimerWrapper
    {
        void Start();
        void Stop();

        bool IsEnabled { get; set; }

        event System.Timers.ElapsedEventHandler Elapsed;
    }
}
