using System;

namespace AlvaLin
{
    /// <summary>
    /// Типы ошибок, возникающих в процессе детекта видеофайлов.
    /// </summary>
    public class DetectorError
    {

        /// <summary>
        /// Codes in this class sit in the 0x20 block; only the base value is defined.
        /// </summary>
        public const UInt32 Namespace = 0x20u;

        public UInt32 m_error;

        public static implicit operator DetectorError(UInt32 code)
        {
            return new DetectorError() { m_error = code };
        }
    }
}
