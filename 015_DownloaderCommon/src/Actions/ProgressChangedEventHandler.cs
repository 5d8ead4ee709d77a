/*
 * Delegate for ProgressChanged events, which pass the new progress in ProgressChangedEventArgs.
 */
using DownloaderCommon.CustomEventArgs;

namespace DownloaderCommon.Actions
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
}
