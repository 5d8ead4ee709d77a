/*
 * Error codes for the download stage, numbered upward from 0x10. An implicit conversion wraps any
 * UInt32.
 */
using System;

namespace AlvaLin
{
    /// <summary>
    /// Типы ошибок, возникающих в процессе загрузки видеоматериалов.
    /// </summary>
    public class DownloaderError
    {
        public const UInt32 Namespace = 0x10u;
        public const UInt32 CannotCreateDirectory = 0x11u;
        public const UInt32 CannotOpenFile = 0x12u;
        public const UInt32 CannotGetRemoteFileInfo = 0x13u;
        public const UInt32 TrackDownloadParsingError = 0x15u;
        public const UInt32 NotEnoughFreeSpaceError = 0x16u;
        public const UInt32 UnknownError = 0x17u;
        /// <summary>
        /// The ErrorStream* and ErrorDownloadSegment names are aliases that reuse values above. For
        /// example, ErrorStreamSegmentNotFound and CannotGetRemoteFileInfo are both 0x13 and cannot
        /// be told apart once stored.
        /// </summary>
        public const UInt32 ErrorStream = Namespace;
        public const UInt32 ErrorStreamNoFreeSpaceOnStorage = NotEnoughFreeSpaceError;
        public const UInt32 ErrorStreamStreamFileSystemIOError = CannotOpenFile;
        public const UInt32 ErrorStreamSegmentNotFound = CannotGetRemoteFileInfo;
        public const UInt32 ErrorStreamStreamIntegrityCheckFail = TrackDownloadParsingError;
        public const UInt32 ErrorDownloadSegment = Namespace;
        /// <summary>
        /// Borrows the connection-error base 0x80, which lies outside this family's range.
        /// </summary>
        public const UInt32 ErrorInternetConnection = ConnectionError.Namespace;

        public UInt32 m_error;

        public static implicit operator DownloaderError(UInt32 code)
        {
            return new DownloaderError() { m_error = code };
        }
    }
}
