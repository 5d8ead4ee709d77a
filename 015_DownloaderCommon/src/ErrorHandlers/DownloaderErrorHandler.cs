using DownloaderCommon.Errors;
namespace DownloaderCommon.ErrorHandlers
{
    /// <summary>
    /// Maps raw downloader error codes to DownloadError values. Bit 0x80 marks connection codes and
    /// bit 0x10 marks downloader codes. Bit 0x80 is tested first, so a code with both bits set is
    /// parsed as a connection error.
    /// </summary>
    public class DownloaderErrorHandler : IErrorHandler
    {
        public IError ParseError(uint error)
        {
            // A code with neither bit set, including 0, maps to None.
            DownloadError result = DownloadError.None;
            // Connection error
            if ((error & 0x80) != 0)
            {
                result = ParseConnectionError(error);
            }
                // Downloader error
            else if ((error & 0x10) != 0)
            {
                result = ParseDownloaderError(error);
            }

            return result;

        }
        /// <summary>
        /// Only exact codes are matched. For example 0x14 has the 0x10 bit set but maps to Unknown.
        /// </summary>
        static DownloadError ParseDownloaderError(uint error)
        {
            DownloadError result;
            switch (error)
            {
                case 0x13: // Protocol not supported
                case 0x15: // Hostname can't be resolved
                    result = DownloadError.NoVideoFound;
                    break;
                case 0x12: // Destination location can't be created
                    result = DownloadError.CannotSave;
                    break;
                case 0x11: // Can't allocate space for download (used for ISK pre-allocation), check free space
                    // Code 0x11 maps to CannotCreateDirectory, not to NotEnoughFreeSpaceError.
                    result = DownloadError.CannotCreateDirectory;
                    break;
                case 0x16: // Not enough free space
                    result = DownloadError.NotEnoughFreeSpaceError;
                    break;
                default:
                    result = DownloadError.Unknown;
                    break;
            }
            return result;
        }

        static DownloadError ParseConnectionError(uint connectionError)
        {
            DownloadError result;
            switch (connectionError)
            {
                case 0x81: // Connection can't be opened
                case 0x84:
                case 0x85: // Can't connect to host
                case 0x88: // Connection refused by remote
                case 0x89:
                case 0x8A: // Network error
                case 0x8B:
                case 0x8C:
                    result = DownloadError.ConnectionProblems;
                    break;

                case 0x86: // There are no more routes to host
                    result = DownloadError.InternetNotConnected;
                    break;

                case 0x83: // Proxy error
                    result = DownloadError.WrongProxy;
                    break;

                default:
                    result = DownloadError.Unknown;
                    break;
            }
            return result;
        }
    }
}
