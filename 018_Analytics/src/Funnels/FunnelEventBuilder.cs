/*
 * Assembles a FunnelEvent step by step. Create stores the user, session and application, each With
 * method sets one mutable field and returns the same builder for chaining, and the implicit
 * conversion copies every field into a new FunnelEvent. Fields never set reach the event as null,
 * or as 0 for the elapsed time, while the parameters version starts at 1.
 */
using Newtonsoft.Json;

namespace Analytics.Funnels
{
    public class FunnelEventBuilder
    {
        readonly string _userId;
        readonly string _sessionId;
        readonly string _application;

        string _eventName;
        string _eventLabel;
        long _elapsed;
        object _parameters;
        int _parametersVersion;

        FunnelEventBuilder(string userId, string sessionId, string application)
        {
            _userId = userId;
            _sessionId = sessionId;
            _application = application;
            _parametersVersion = 1;
        }

        public FunnelEventBuilder WithName(string name)
        {
            _eventName = name;
            return this;
        }

        public FunnelEventBuilder WithLabel(string label)
        {
            _eventLabel = label;
            return this;
        }

        public FunnelEventBuilder WithElapsedTime(long elapsed)
        {
            _elapsed = elapsed;
            return this;
        }

        public FunnelEventBuilder WithParameters(object parameters)
        {
            // Pins the version to 1 rather than keeping the current one, so calling this after
            // WithParameters(p, 3) resets the version to 1.
            return WithParameters(parameters, 1);
        }

        public FunnelEventBuilder WithParameters(object parameters, int parametersVersion)
        {
            _parameters = parameters;
            _parametersVersion = parametersVersion;
            return this;
        }

        public static FunnelEventBuilder Create(string userId, string sessionId, string application)
        {
            return new FunnelEventBuilder(userId, sessionId, application);
        }

        /// <summary>
        /// Reads the builder at the moment of conversion, so later With calls do not change an
        /// event already produced.
        /// </summary>
        public static implicit operator FunnelEvent (FunnelEventBuilder builder)
        {
            return new FunnelEvent(
                builder._userId,
                builder._sessionId,
                builder._application,
                builder._eventName,
                builder._eventLabel,
                builder._elapsed,
                builder._parametersVersion,
                builder._parameters
            );
        }
    }
}
