/*
 * A playable process that raises events on state change and on completion, and exposes its current
 * State and an IError describing a failure.
 */
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.Errors;

namespace DownloaderCommon.Actions
{
    public interface IStatefulProcess : IPlayable
    {
        event StateChangedEventHandler StateChanged;
        event CompletedEventHandler Completed;

        State State { get; }
        IError Error { get; }
    }
}
