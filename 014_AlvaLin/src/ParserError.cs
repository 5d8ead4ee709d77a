/*
 * Error codes for the page-parsing stage, numbered upward from the 0x40 base. An implicit
 * conversion wraps any UInt32 in a ParserError.
 */
using System;

namespace AlvaLin
{
    public class ParserError
    {
        public const UInt32 Namespace = 0x40u;

        public const UInt32 UNSUPPORTED_SITE = 0x41u;
        public const UInt32 PARSING_ERROR = 0x42u;
        public const UInt32 INPUT_URL_ERROR = 0x43u;
        public const UInt32 VIDEO_FILE_NOT_FOUND = 0x44u;
        public const UInt32 LOGIN_FAILED = 0x45u;
        public const UInt32 AUTH_NEEDED = 0x46u;
        public const UInt32 LOGIN_NOT_CORRESPONDED = 0x47u;
        public const UInt32 ERROR_COUNTRY_BLOCK = 0x48u;
        public const UInt32 FULLEPISODE_NOT_SUPPORTED = 0x49u;
        public const UInt32 VIDEO_FROM_OTHER_SITE = 0x4Au;
        public const UInt32 UNKNOWN_CONTENT_TYPE = 0x4Bu;
        public const UInt32 UNKNOWN_ERROR = 0x4Cu;
        /// <summary>
        /// The three site-specific URL-format codes follow the general ones.
        /// </summary>
        public const UInt32 VKONTAKTE_WRONG_URL_FORMAT = 0x4Eu;
        public const UInt32 RUTUBE_WRONG_URL_FORMAT = 0x4Fu;
        public const UInt32 MAIL_WRONG_URL_FORMAT = 0x50u;
        public const UInt32 CAPTURELIB_EMPTY_LIST = 0x51u;

        /// <summary>
        /// Holds the code passed to the implicit conversion, stored as given without checking it
        /// against the constants.
        /// </summary>
        public UInt32 m_error;

        public static implicit operator ParserError(UInt32 code)
        {
            return new ParserError() { m_error = code };
        }
    }
}
