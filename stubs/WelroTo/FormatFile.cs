// Stand-in for the engine's WelroTo COM library: the container format coclass; keeps what it is set.
using System.Runtime.InteropServices;

namespace WelroTo
{
    [ComImport, Guid("5CA42ABA-47BB-43DA-9AD2-A7C125A31F3D"), CoClass(typeof(FormatFileClass))]
    public interface FormatFile : IFormatFile
    {
        string Title { get; set; }
        string Author { get; set; }
        string Artist { get; set; }
        string Album { get; set; }
        string Year { get; set; }
        string Track { get; set; }
    }

    public class FormatFileClass : FormatFile
    {
        public int Type { get; set; }
        public string FormatBSTR { get; set; }
        public string Comment { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Year { get; set; }
        public string Track { get; set; }
    }
}
