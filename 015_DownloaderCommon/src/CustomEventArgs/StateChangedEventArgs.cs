/*
 * Immutable event data for a state change: the new State and, optionally, the IError that goes
 * with it.
 */
using System;
using DownloaderCommon.Errors;

namespace DownloaderCommon.CustomEventArgs
{
    public class StateChangedEventArgs : EventArgs
    {
        public State State
        {
            get
            {
                return _state;
            }
        }

        public IError Error
        {
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// error defaults to null, so callers reporting a transition that is not an error can omit
        /// it.
        /// </summary>
        public StateChangedEventArgs(State state, IError error = null)
        {
            _state = state;
            _error = error;
        }

        private readonly State _state;
        private readonly IError _error;
    }
}
