// Stand-in for the engine's ValviNia COM library: the converter coclass keeps what it is given and simulates a run whose output holds the source's files one after another; it encodes nothing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        string[] _sourceFiles;

        public object Source { get; private set; }
        public object FileFormat { get; private set; }
        public Dictionary<(int, int), object> TrackFormats { get; } = new Dictionary<(int, int), object>();
        public string TempDirectory { get; private set; }
        public string FileName { get; private set; }
        public bool Paused { get; private set; }

        /// <summary>
        /// While a save runs, each read moves it one step on (unless paused); on reaching 100 the output is written;
        /// after 100 it reports -1, idle.
        /// </summary>
        public int Progress
        {
            get
            {
                int progress = _progress;
                if (_progress >= 100)
                    _progress = -1;
                else if (_progress >= 0 && !Paused)
                {
                    _progress += Step;
                    if (_progress >= 100)
                        WriteOutput();
                }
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
            _sourceFiles = ((Source as FMMediaSourceLib.MediaSourceBase)?.FileNames ?? new string[0]).ToArray();
            _progress = 0;
            return 0;
        }

        public void Pause() { Paused = true; }
        public void Resume() { Paused = false; }
        public void Cancel() { _progress = -1; }

        /// <summary>
        /// Lets the source go; a save under way goes on with what it was given.
        /// </summary>
        public void Close() { Source = null; }

        /// <summary>
        /// The output file: the source's files' bytes one after another.
        /// </summary>
        void WriteOutput()
        {
            using (var output = File.Create(FileName))
            {
                foreach (string sourceFile in _sourceFiles)
                    using (var input = File.OpenRead(sourceFile))
                        input.CopyTo(output);
            }
        }
    }
}
