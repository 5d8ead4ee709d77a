/*
 * Maps an output format type to its writer; only SRT and SSA have cases, so ROW and UNKNOWN give
 * null, which SubtitleDownloader reports as UNKNOWN_ERROR.
 */
namespace SubtitleDownloaderLib
{
    class OutputFormatFactory
    {
        public static OutputFormatBase createOutputFormat(OutputFormatType toType)
        {
            try
            {
                OutputFormatBase op = null;
                switch (toType)
                {
                    case OutputFormatType.SRT: { op = new SRT(); break; }
                    case OutputFormatType.SSA: { op = new SSA(); break; }
                }

                return op;
            }
            catch
            {
                return null;
            }
        }
    }
}
