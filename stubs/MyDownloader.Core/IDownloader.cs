// Stand-in for the MyDownloader.Core fork's IDownloader: one download of a resource to a file.
using System;

namespace MyDownloader.Core
{
    public interface IDownloader
    {
        ResourceLocation ResourceLocation { get; }
        uint Error { get; }
        double Progress { get; }
        long FileSize { get; }
        long Transfered { get; }
        double Rate { get; }
        TimeSpan Left { get; }
        int SpeedLimit { set; }
        void Start();
        void Pause();
    }
}
