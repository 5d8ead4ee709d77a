// Stand-in for the engine's FMDVDMenuLib COM library: the DVD authoring coclass keeps its titles and settings and simulates a run; it writes no disc image.
using System.Collections.Generic;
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
            _progress = 0;
        }

        public void Pause() { Paused = true; }
        public void Resume() { Paused = false; }
        public void Cancel() { _progress = -1; }

        /// <summary>
        /// While a save runs, each call moves it one step on (unless paused); after 100 it reports -1, idle.
        /// </summary>
        public int GetProgress()
        {
            int progress = _progress;
            if (_progress >= 100)
                _progress = -1;
            else if (_progress >= 0 && !Paused)
                _progress += Step;
            return progress;
        }
    }
}
