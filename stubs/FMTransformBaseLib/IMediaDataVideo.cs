// Stand-in for the engine's FMTransformBaseLib COM library: one video frame, RGB24 rows.
using System.Runtime.InteropServices;

namespace FMTransformBaseLib
{
    [ComImport, Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18301")]
    public interface IMediaDataVideo
    {
        int Width { get; }
        int Height { get; }
        int RowStep { get; }
        int this[int plane] { get; }
        object GetSafeArray();
    }

    public class MediaDataVideoClass : IMediaDataVideo
    {
        readonly byte[] _data;

        /// <summary>
        /// A blank frame of the given size: the stand-in decodes nothing.
        /// </summary>
        public MediaDataVideoClass(int width, int height)
        {
            Width = width;
            Height = height;
            RowStep = (width * 3 + 3) / 4 * 4;
            _data = new byte[RowStep * height];
        }

        public int Width { get; }
        public int Height { get; }
        public int RowStep { get; }
        public int this[int plane] { get { return plane == 0 ? RowStep : 0; } }
        public object GetSafeArray() { return _data; }
    }
}
