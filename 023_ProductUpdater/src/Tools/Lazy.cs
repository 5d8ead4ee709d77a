using System;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Creates the value with the factory on first access and keeps it.
    /// </summary>
    public class Lazy<T>
    {
        private readonly Func<T> _factory;
        private T _value;
        private bool _isValueCreated;

        public Lazy(Func<T> factory)
        {
            _factory = factory;
        }

        public T Value
        {
            get
            {
                if (!_isValueCreated)
                {
                    _value = _factory();
                    _isValueCreated = true;
                }
                return _value;
            }
        }
    }
}
