/*
 * Runs each action at once on the calling thread, so any handler it invokes finishes before
 * Execute returns.
 */
namespace Monetization.Packs
{
    using System;
    using Common.Tools;

    public class SyncExecutor : IExecutor
    {
        public void Execute(Action action)
        {
            action();
        }

        public void Execute(Action<object> action, object parameter)
        {
            action(parameter);
        }
    }
}
