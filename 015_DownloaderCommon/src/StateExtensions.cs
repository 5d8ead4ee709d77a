/*
 * Helper predicates for State, plus a way to pick the single state that best represents a group.
 * Most predicates compare by reference against the static State instances, which works because
 * State creates no others. The GetForegroundState variants count the non-null states present and
 * return the first one found in a priority list, falling back to Initialized.
 */
using System.Collections.Generic;
using System.Linq;

namespace DownloaderCommon
{
    public static class StateExtensions
    {
        public static bool IsWaitingInQueue(this State state)
        {
            return State.QueueWaitingStates.Contains(state);
        }

        public static bool IsWorkingInQueue(this State state)
        {
            return State.QueueWorkingStates.Contains(state);
        }

        public static bool IsWorkingPausedWaiting(this State state)
        {
            return state.IsWorkingPaused() || state == State.Waiting;
        }

        public static bool IsWorkingPaused(this State state)
        {
            return state.IsWorking() || state.IsPaused();
        }

        public static bool IsError(this State state)
        {
            return state == State.Error;
        }

        public static bool IsWorking(this State state)
        {
            return state == State.Working;
        }

        public static bool IsPaused(this State state)
        {
            return state == State.Paused;
        }

        public static bool IsFinished(this State state)
        {
            return state == State.Finished;
        }

        public static bool IsWaiting(this State state)
        {
            return state == State.Waiting;
        }

        /// <summary>
        /// Same test as IsWaitingInQueue: true for Initialized and Waiting.
        /// </summary>
        public static bool IsQueued(this State state)
        {
            return State.QueueWaitingStates.Contains(state);
        }

        public static State GetForegroundState(this IEnumerable<State> states)
        {
            // Working outranks everything and Error ranks last, so one working item hides any
            // errors; for example {Error, Paused, Finished} gives Paused.
            var priorities = new List<State> { State.Working, State.Paused, State.Waiting, State.Initialized, State.Stopped, State.Finished, State.Error };

            return GetForegroundState(states, priorities);
        }

        public static State GetForegroundStateWhenErrorImportant(this IEnumerable<State> states)
        {
            // Error comes first, and Stopped ranks above Initialized here; for example {Error,
            // Paused, Finished} gives Error.
            var priorities = new List<State> { State.Error, State.Working, State.Paused, State.Waiting, State.Stopped, State.Initialized, State.Finished };

            return GetForegroundState(states, priorities);
        }

        // получить наиболее важный статус по списку в порядке приоритета
        private static State GetForegroundState(this IEnumerable<State> states, IEnumerable<State> priorities)
        {
            // Nulls are dropped before grouping, so an empty or all-null input yields the
            // Initialized fallback; Created is in neither priority list, so a group holding only
            // Created also yields Initialized.
            var countedStates = states
                .Where(state => state != null)
                .GroupBy(currentState => currentState, (state, groupedStates) => new { state, count = groupedStates.Count() })
                .ToDictionary(stateCount => stateCount.state, stateCount => stateCount.count);

            return priorities.FirstOrCustomDefault(
                priority =>
                {
                    int count;
                    return countedStates.TryGetValue(priority, out count) && count > 0;
                },
                State.Initialized);
        }

        /// <summary>
        /// Returns the first item that matches predicate, or defaultValue when none does; Where is
        /// lazy, so the scan stops at the first match.
        /// </summary>
        public static T FirstOrCustomDefault<T>(this IEnumerable<T> enumerable, System.Func<T, bool> predicate, T defaultValue)
        {
            foreach (var item in enumerable.Where(predicate))
            {
                return item;
            }
            return defaultValue;
        }
    }
}
