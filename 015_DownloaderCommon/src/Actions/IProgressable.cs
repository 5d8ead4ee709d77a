/*
 * Progress reporting: a change event, the current progress and the estimated remaining time.
 */
using System;
using DownloaderCommon.CustomEventArgs;

namespace DownloaderCommon.Actions
{
    public interface IProgressable
    {
        event ProgressChangedEventHandler ProgressChanged;
        double Progress { get; }
        TimeSpan EstimatedTime { get; }
    }
}
