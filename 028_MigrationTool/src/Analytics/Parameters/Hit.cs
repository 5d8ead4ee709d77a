/*
 * Wraps a parameter set with a hit type parameter that is always "event". The hit type is written
 * before the set's own parameters, through Add.
 */
using MigrationTool.Analytics.WebClient;

namespace MigrationTool.Analytics.Parameters
{
    public class Hit<T> : IParameter where T : ParameterSet
    {
        private readonly T _hitParameters;
        private readonly HitType _hitType;

        public Hit(T hitParameters)
        {
            _hitType = new HitType("event");
            _hitParameters = hitParameters;
        }

        public string GetEscapedString()
        {
            return _hitType.Add(_hitParameters).GetEscapedString();
        }
    }
}
