/*
 * Abstraction for running a callback, with or without one argument.
 */
using System;

namespace Monetization.Packs
{
    public interface IExecutor
    {
        void Execute(Action action);
        void Execute(Action<object> a, object parameter);
    }
}
