// Stand-in for the engine's FMDVDMenuLib COM library: the DVD authoring coclass keeps its titles and settings and simulates a run that writes
// the disc folder (VIDEO_TS: the titles' names in VIDEO_TS.IFO, each title's files one after another in its VOB); it encodes nothing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace FMDVDMenuLib
{
    [ComImport, Guid("04157D2A-23DB-4CBA-ADA4-948FDFF1046C"), CoClass(typeof(CDVDMenuClass))]
    public interface CDVDMenu
    {
        int Wizard { get; set; }
        long ChapterTime { get; set; }
        int LoopEnabled { get; set; }
        int ReturnToMenuAfterTitle { get; set; }
        string TextCaption { get; set; }
        void AddSource([MarshalAs(UnmanagedType.IUnknown)] object source, string title);
        void SetTempDirectory(string path);
        void SetFormatVideo([MarshalAs(UnmanagedType.IUnknown)] object format);
        void SetFormatAudio([MarshalAs(UnmanagedType.IUnknown)] object format);
        void SetFormatVideoMenu([MarshalAs(UnmanagedType.IUnknown)] object format);
        void Save(string path);
        void Pause();
        void Resume();
        void Cancel();
        int GetProgress();
    }

    public class CDVDMenuClass : CDVDMenu
    {
        const int Step = 25;
        int _progress = -1;
        List<(string[] Files, string Title)> _titles;

        public int Wizard { get; set; }
        public long ChapterTime { get; set; }
        public int LoopEnabled { get; set; }
        public int ReturnToMenuAfterTitle { get; set; }
        public string TextCaption { get; set; }
        public List<(object Source, string Title)> Sources { get; } = new List<(object, string)>();
        public string TempDirectory { get; private set; }
        public object FormatVideo { get; private set; }
        public object FormatAudio { get; private set; }
        public object FormatVideoMenu { get; private set; }
        public string OutputPath { get; private set; }
        public bool Paused { get; private set; }

        public void AddSource(object source, string title) { Sources.Add((source, title)); }
        public void SetTempDirectory(string path) { TempDirectory = path; }
        public void SetFormatVideo(object format) { FormatVideo = format; }
        public void SetFormatAudio(object format) { FormatAudio = format; }
        public void SetFormatVideoMenu(object format) { FormatVideoMenu = format; }

        public void Save(string path)
        {
            OutputPath = path;
            _titles = Sources.Select(source => (((source.Source as FMMediaSourceLib.MediaSourceBase)?.FileNames ?? new string[0]).ToArray(), source.Title)).ToList();
            _progress = 0;
        }

        public void Pause() { Paused = true; }
        public void Resume() { Paused = false; }
        public void Cancel() { _progress = -1; }

        /// <summary>
        /// While a save runs, each call moves it one step on (unless paused); on reaching 100 the disc folder is written;
        /// after 100 it reports -1, idle.
        /// </summary>
        public int GetProgress()
        {
            int progress = _progress;
            if (_progress >= 100)
                _progress = -1;
            else if (_progress >= 0 && !Paused)
            {
                _progress += Step;
                if (_progress >= 100)
                    WriteFolder();
            }
            return progress;
        }

        /// <summary>
        /// OutputPath/VIDEO_TS: VIDEO_TS.IFO lists the titles, one a line; VTS_nn_1.VOB holds title nn's files one after another.
        /// </summary>
        void WriteFolder()
        {
            string folder = Path.Combine(OutputPath, "VIDEO_TS");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "VIDEO_TS.IFO"), _titles.Select(title => title.Title));
            for (int i = 0; i < _titles.Count; i++)
            {
                using (var output = File.Create(Path.Combine(folder, string.Format("VTS_{0:00}_1.VOB", i + 1))))
                {
                    foreach (string sourceFile in _titles[i].Files)
                        using (var input = File.OpenRead(sourceFile))
                            input.CopyTo(output);
                }
            }
        }
    }
}
