/*
 * Passes each event to every configured sender with one shared elapsed-time reading, unless
 * sending was blocked at construction, and throws when no sender accepts the event.
 */
using System;
using System.Collections.Generic;
using Analytics.UserBehaviour;

namespace Analytics
{
    public class Analytics : IAnalytics
    {
        private readonly bool _userHasBlockedSending;
        private readonly IEnumerable<IAnalyticsSender> _senders;
        private readonly IElapsedTimer _elapsedTimer;

        public Analytics(bool userHasBlockedSending, IEnumerable<IAnalyticsSender> senders, IElapsedTimer elapsedTimer)
        {
            _senders = senders;
            _elapsedTimer = elapsedTimer;
            _userHasBlockedSending = userHasBlockedSending;
        }

        public void HandleEvent(IEvent @event)
        {
            if (@event == null)
            {
                throw new ArgumentNullException("event");
            }

            // Blocked sending returns early, skipping the senders and the unmapped-event check.
            if (_userHasBlockedSending)
            {
                return;
            }

            var eventIsAdded = false;
            // Read once so all senders get the same timestamp.
            var elapsedMillis = GetElapsedMillis();

            foreach (var sender in _senders)
            {
                // Non-short-circuit |= still calls every sender after one accepts; an empty sender
                // list leaves the flag false, so the method throws.
                eventIsAdded |= sender.Send(@event, elapsedMillis);
            }

            if (!eventIsAdded)
            {
                throw new ArgumentException(
                    $"Event {@event.GetType().FullName} was not added to one of mappings! Please, consider adding event to mappings.");
            }
        }

        public long GetElapsedMillis()
        {
            return _elapsedTimer.GetElapsedMillis();
        }
    }
}
