// Stand-in for the GoCartMonad package's Maybe<T>: holds a value that may be null.
using System;

namespace GoCartMonad
{
    public class Maybe<T>
    {
        private readonly T _value;

        public Maybe(T value)
        {
            _value = value;
        }

        public void Do(Action<T> action)
        {
            if (_value != null)
            {
                action(_value);
            }
        }
    }
}
