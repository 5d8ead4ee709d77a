/*
 * Wraps an integer container code and turns it into a file extension. Implicit conversions in both
 * directions let the Int32 constants be assigned straight to FormatType fields and compared as
 * numbers.
 */
using System;

namespace AlvaLin
{
    /// <summary>
    /// Тип видеоконтейнера.
    /// </summary>
    [Serializable]
    public class FormatType
    {
        public const Int32 FLV = 1;
        public const Int32 MP4 = 2;
        public const Int32 GP3 = 3;
        public const Int32 AAC = 4;
        public const Int32 MPG = 5;
        public const Int32 WEBM = 6;
        public const Int32 MKV = 7;
        public const Int32 ThreeD = 8;
        private Int32 m_format;

        public static implicit operator FormatType(Int32 type)
        {
            return new FormatType() { m_format = type };
        }

        public static implicit operator Int32(FormatType type)
        {
            return type.m_format;
        }

        /// <summary>
        /// Returns the lowercase extension for codes 1 to 7. Any other value, including ThreeD (8),
        /// gives null, so code that builds a file name from this result has to handle null.
        /// </summary>
        public override string ToString()
        {
            switch (m_format)
            {
                case FLV:
                    return "flv";
                case MP4:
                    return "mp4";
                case GP3:
                    return "3gp";
                case AAC:
                    return "aac";
                case MPG:
                    return "mpg";
                case WEBM:
                    return "webm";
                case MKV:
                    return "mkv";
                default:
                    return null;
            }
        }
    }
}
