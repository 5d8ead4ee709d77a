// Stand-in for the engine's ValviNia COM library: the converter coclass keeps what it is given and simulates a run; it encodes nothing.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValviNia
{
    [ComImport, Guid("3777ECF9-632B-4580-9963-0E71C60C64AA"), CoClass(typeof(VideoConverterClass))]
    public interface VideoConverter
    {
        int Progress { get; }
        void SetSource([MarshalAs(UnmanagedType.IUnknown)] object source);
        void SetFileFormat([MarshalAs(UnmanagedType.IUnknown)] object format);
        void SetTrackFormat(int trackType, int trackIndex, [MarshalAs(UnmanagedType.IUnknown)] object format);
        void SetTempDirectory(string path);
        int Save(string fileName);
        void Pause();
        void Resume();
        void Cancel();
        void Close();
    }

    public class VideoConverterClass : VideoConverter
    {
        const int Step = 25;
        int _progress = -1;

        public object Source { get; private set; }
        public object FileFormat { get; private set; }
        public Dictionary<(int, int), object> TrackFormats { get; } = new Dictionary<(int, int), object>();
        public string TempDirectory { get; private set; }
        public string FileName { get; private set; }
        public bool Paused { get; private set; }

        /// <summary>
        /// While a save runs, each read moves it one step on (unless paused); after 100 it reports -1, idle.
        /// </summary>
        public int Progress
        {
            get
            {
                int progress = _progress;
                if (_progress >= 100)
                    _progress = -1;
                else if (_progress >= 0 && !Paused)
                    _progress += Step;
                return progress;
            }
        }

        public void SetSource(object source) { Source = source; }
        public void SetFileFormat(object format) { FileFormat = format; }
        public void SetTrackFormat(int trackType, int trackIndex, object format) { TrackFormats[(trackType, trackIndex)] = format; }
        public void SetTempDirectory(string path) { TempDirectory = path; }

        public int Save(string fileName)
        {
            if (Source == null || string.IsNullOrEmpty(fileName))
                return 1;
            FileName = fileName;
            _progress = 0;
            return 0;
        }

        public void Pause() { Paused = true; }
        public void Resume() { Paused = false; }
        public void Cancel() { _progress = -1; }
        public void Close() { Source = null; _progress = -1; }
    }
}
