/*
 * Conversion returns null and saving returns NOT_IMPLEMENTED, so choosing SSA makes
 * SubtitleDownloader.convertSubtitles report UNKNOWN_ERROR.
 */
namespace SubtitleDownloaderLib
{
    class SSA:OutputFormatBase
    {
        public override OutputFormatInfo convertToOutputFormat(SubtitleInfo subInfo)
        {
            return null;
        }

        public override Errors saveSubtitles(OutputFormatInfo outFormat)
        {
            return Errors.NOT_IMPLEMENTED;
        }
    }
}
