/*
 * Holds a download error code from 32 to 40, or 48 for Unknown, and maps it to a message category.
 * A uint converts implicitly to a new instance, which is how DownloaderErrorHandler returns these
 * constants as IError. No equality members are defined, so == on two instances compares
 * references, not codes.
 */
namespace DownloaderCommon.Errors
{
    public class DownloadError : IError
    {
        private const uint Namespace = 32u;
        public const uint None = Namespace;
        public const uint CannotSave = 33u;
        public const uint CannotCreateDirectory = 34u;
        public const uint NoVideoFound = 35u;
        public const uint ConnectionProblems = 36u;
        public const uint InternetNotConnected = 37u;
        public const uint WrongProxy = 38u;
        public const uint InitlalizationError = 39u;
        public const uint NotEnoughFreeSpaceError = 40u;
        public const uint Unknown = 48u;

        public DownloadError(uint error)
        {
            Error = error;
        }

        public uint Error { get; set; }

        /// <summary>
        /// InternetNotConnected shares the ConnectionProblems category; None (32), Unknown (48) and
        /// any other code map to Unknown.
        /// </summary>
        public ErrorMessageCategory GetMessageCategory()
        {
            switch (Error)
            {
                case CannotSave: return ErrorMessageCategory.CannotSave;
                case CannotCreateDirectory: return ErrorMessageCategory.CannotCreateDirectory;
                case NoVideoFound: return ErrorMessageCategory.NoVideoFound;
                case ConnectionProblems:
                case InternetNotConnected: return ErrorMessageCategory.ConnectionProblems;
                case WrongProxy: return ErrorMessageCategory.WrongProxy;
                case InitlalizationError: return ErrorMessageCategory.InitializationError;
                case NotEnoughFreeSpaceError: return ErrorMessageCategory.NotEnoughFreeSpaceError;
                default: return ErrorMessageCategory.Unknown;
            }
        }

        public static implicit operator DownloadError(uint code)
        {
            return new DownloadError(code);
        }
    }
}
