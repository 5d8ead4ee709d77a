/*
 * Action contract joining state, playback control and progress, plus its temporary paths.
 */
using System.Collections.Generic;
using DownloaderCommon.Errors;

namespace DownloaderCommon.Actions
{
    public interface IAction : IStatefulProcess, IPlayable, IProgressable
    {
        List<string> TempPathes { get; }
    }
}
