/*
 * Exposes a System.Timers.Timer through ITimerWrapper.
 */
using System.Timers;

namespace Monetization.Services
{
    public class TimerWrapper : ITimerWrapper
    {
        public TimerWrapper( Timer wrappedTimer )
        {
            _wrappedTimer = wrappedTimer;
            // Elapsed is forwarded with the inner timer as sender, not this wrapper. With no
            // subscribers, nothing happens.
            _wrappedTimer.Elapsed += ( s, e ) => { Elapsed?.Invoke( s, e ); };
        }

        public event ElapsedEventHandler Elapsed;

        public void Start()
        {
            _wrappedTimer.Start();
        }

        public void Stop()
        {
            _wrappedTimer.Stop();
        }

        public bool IsEnabled
        {
            get { return _wrappedTimer.Enabled; }
            // Setting IsEnabled to true or false starts or stops the timer, the same as Start and
            // Stop.
            set { _wrappedTimer.Enabled = value; }
        }

        private readonly Timer _wrappedTimer;
    }
}
