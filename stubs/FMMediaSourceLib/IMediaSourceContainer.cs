// Stand-in for the engine's FMMediaSourceLib COM library: a source that holds other sources.
using System.Runtime.InteropServices;

namespace FMMediaSourceLib
{
    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000010")]
    public interface IMediaSourceContainer : IMediaSourceStreams
    {
    }
}
