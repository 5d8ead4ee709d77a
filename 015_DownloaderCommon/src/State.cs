/*
 * Closed set of process states modelled as a class with a private constructor, so the eight static
 * fields are the only instances and comparing by reference is enough. Each instance holds an
 * integer code that drives its name and the in-progress checks. Two lists group the states that a
 * queue treats as waiting or as working.
 */
using System.Collections.Generic;

namespace DownloaderCommon
{
    public class State
    {
        public static readonly State Created = new State(CreatedValue);
        public static readonly State Initialized = new State(InitializedValue);
        public static readonly State Paused = new State(PausedValue);
        public static readonly State Working = new State(WorkingValue);
        public static readonly State Stopped = new State(StoppedValue);
        public static readonly State Finished = new State(FinishedValue);
        public static readonly State Error = new State(ErrorValue);
        public static readonly State Waiting = new State(WaitingValue);

        /// <summary>
        /// Initialized and Waiting count as waiting in a queue, Working and Paused as working;
        /// StateExtensions reads these lists.
        /// </summary>
        public static readonly IList<State> QueueWaitingStates = new List<State> { Initialized, Waiting };
        public static readonly IList<State> QueueWorkingStates = new List<State> { Working, Paused };

        private State(int state)
        {
            _state = state;
        }

        /// <summary>
        /// True only for Paused and Working, the same answer as IsInProgress.
        /// </summary>
        public bool IsPauseResumeAvailable()
        {
            switch (_state)
            {
                case PausedValue:
                case WorkingValue:
                    return true;
                default:
                    return false;
            }
        }

        public string Name
        {
            get
            {
                return GetStringByValue(_state);
            }
        }

        /// <summary>
        /// Returns the fixed English name, for example "Working" for State.Working.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Unknown codes map to an empty string, though the private constructor is only ever called
        /// with the eight listed codes.
        /// </summary>
        private static string GetStringByValue(int value)
        {
            switch (value)
            {
                case CreatedValue: return CreatedString;
                case InitializedValue: return InitializedString;
                case PausedValue: return PausedString;
                case WorkingValue: return WorkingString;
                case StoppedValue: return StoppedString;
                case FinishedValue: return FinishedString;
                case ErrorValue: return ErrorString;
                case WaitingValue: return WaitingString;
                default: return string.Empty;
            }
        }

        public bool IsInProgress
        {
            get
            {
                return _state == WorkingValue || _state == PausedValue;
            }
        }

        /// <summary>
        /// The codes are powers of two except Created (0) and Error (-1); nothing in this class
        /// combines them as flags.
        /// </summary>
        private const int CreatedValue = 0;
        private const int InitializedValue = 1;
        private const int PausedValue = 2;
        private const int WorkingValue = 4;
        private const int StoppedValue = 8;
        private const int FinishedValue = 16;
        private const int WaitingValue = 32;
        private const int ErrorValue = -1;

        private const string CreatedString = "Created";
        private const string InitializedString = "Initialized";
        private const string PausedString = "Paused";
        private const string WorkingString = "Working";
        private const string StoppedString = "Stopped";
        private const string FinishedString = "Finished";
        private const string WaitingString = "Waiting";
        private const string ErrorString = "Error";

        /// <summary>
        /// Set only in the constructor, so a State never changes after it is created.
        /// </summary>
        private int _state;
    }
}
