using System;
using System.IO;

namespace ConverterCommon.Tools
{
    /// <summary>
    /// Writes the page that embeds a Flash output (FLV or SWF) at the video's size: beside the output, under its name with ".html".
    /// </summary>
    public class EmbedFlashGenerator
    {
        private readonly string _outputPath;

        public EmbedFlashGenerator(string outputPath)
        {
            _outputPath = outputPath;
        }

        public int VideoWidth { get; set; }

        public int VideoHeight { get; set; }

        /// <summary>
        /// The page of the output in this format ("FLV" or "SWF").
        /// </summary>
        public void EditHtml(string format)
        {
            string type = format == "SWF" ? "application/x-shockwave-flash" : "video/x-flv";
            string html = "<html>\r\n<body>\r\n<embed src=\"" + Uri.EscapeDataString(Path.GetFileName(_outputPath)) + "\" type=\"" + type
                + "\" width=\"" + VideoWidth + "\" height=\"" + VideoHeight + "\" />\r\n</body>\r\n</html>\r\n";
            File.WriteAllText(Path.ChangeExtension(_outputPath, "html"), html);
        }
    }
}
