/*
 * Runs actions without blocking the caller: each call starts a thread-pool delegate, which then
 * invokes the action synchronously on the current WPF application's dispatcher thread, so Execute
 * returns before the action runs.
 */
namespace Monetization.Packs
{
    using System;
    using System.Windows;
    using Common.Tools;

    public class AsyncExecutor : IExecutor
    {
        public void Execute(Action action)
        {
            new Action(() =>
                Application.Current.Dispatcher.Invoke(new Action(action.Invoke)))
                .BeginInvoke(null, null);
        }

        public void Execute(Action<object> action, object parameter)
        {
            new Action<object>(
                p =>
                Application.Current.Dispatcher.Invoke(new Action<object>(action.Invoke), p))
                .BeginInvoke(parameter, null, null);
        }
    }
}
