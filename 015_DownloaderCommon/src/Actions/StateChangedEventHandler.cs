/*
 * Delegate for StateChanged events, which carry the new State and an optional error.
 */
using DownloaderCommon.CustomEventArgs;

namespace DownloaderCommon.Actions
{
    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);
}
