/*
 * Contract for output formats: turn a SubtitleInfo into entries, then write them to disk.
 */
namespace SubtitleDownloaderLib
{
    abstract class OutputFormatBase
    {
        public abstract OutputFormatInfo convertToOutputFormat(SubtitleInfo subInfo);
        public abstract Errors saveSubtitles(OutputFormatInfo outFormat);
    }
}
