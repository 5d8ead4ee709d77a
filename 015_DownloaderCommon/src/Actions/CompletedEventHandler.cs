/*
 * Delegate signature for handlers of a process's Completed event.
 */
using DownloaderCommon.CustomEventArgs;

namespace DownloaderCommon.Actions
{
    public delegate void CompletedEventHandler(object sender, CompletedEventArgs e);
}
