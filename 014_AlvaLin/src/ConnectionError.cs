/*
 * Wraps a numeric network error code and maps .NET web and socket exceptions onto a fixed set of
 * codes in the 0x80 range. The two implicit conversions let a plain UInt32 and a ConnectionError
 * stand in for each other, so the mapping methods return raw numbers that callers can assign to
 * either.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace AlvaLin
{
    /// <summary>
    /// Ошибки ввода/вывода, возникающие при запросах в интернет.
    /// 
    /// </summary>
    public class ConnectionError
    {

        /// <summary>
        /// Base of this error family. Each code below is this value plus a small offset, from 0x81
        /// to 0x8E. DownloaderError.ErrorInternetConnection reuses this base.
        /// </summary>
        public const UInt32 Namespace = 0x80u;
        public const UInt32 ConnectFailure = 0x81u;
        public const UInt32 Timeout = 0x82u;
        public const UInt32 ProxyNameResolutionFailure = 0x83u;
        public const UInt32 UnknownError = 0x84u;
        public const UInt32 NameResolutionFailure = 0x85u;
        public const UInt32 NetworkDown = 0x86u;
        public const UInt32 NetworkUnreachable = 0x87u;
        public const UInt32 ConnectionReset = 0x88u;
        public const UInt32 ConnectionRefused = 0x89u;
        public const UInt32 HostDown = 0x8Au;
        public const UInt32 HostUnreachable = 0x8Bu;
        public const UInt32 ProtocolError = 0x8Cu;
        public const UInt32 RtmpError = 0x8Du;
        public const UInt32 ProxyError = 0x8Eu;


        private UInt32 m_code;

        /// <summary>
        /// Wraps any UInt32 without checking that it is one of the constants above.
        /// </summary>
        public static implicit operator ConnectionError(UInt32 code)
        {
            return new ConnectionError() { m_code = code };
        }

        public static implicit operator UInt32(ConnectionError pCode)
        {
            return pCode.m_code;
        }

        /// <summary>
        /// Only five WebExceptionStatus values get their own code. Any other status, such as a send
        /// failure, falls through to UnknownError (0x84).
        /// </summary>
        public static UInt32 FromWebException(WebException ex)
        {
            UInt32 code = UnknownError;

            if (ex.Status == WebExceptionStatus.ConnectFailure)
            {
                code = ConnectFailure;
            }
            else if (ex.Status == WebExceptionStatus.Timeout)
            {
                code = Timeout;
            }
            else if (ex.Status == WebExceptionStatus.ProxyNameResolutionFailure)
            {
                code = ProxyNameResolutionFailure;
            }
            else if (ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                code = NameResolutionFailure;
            }
            else if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                code = ProtocolError;
            }

            return code;
        }

        /// <summary>
        /// Seven socket errors are mapped. HostNotFound shares NameResolutionFailure (0x85) with
        /// the web mapping, so both failure kinds look the same to callers. Any other SocketError
        /// gives UnknownError.
        /// </summary>
        public static UInt32 FromSocketException(SocketException ex)
        {
            UInt32 code = UnknownError;

            if (ex.SocketErrorCode == SocketError.NetworkDown)
            {
                code = NetworkDown;
            }
            else if (ex.SocketErrorCode == SocketError.NetworkUnreachable)
            {
                code = NetworkUnreachable;
            }
            else if (ex.SocketErrorCode == SocketError.ConnectionReset)
            {
                code = ConnectionReset;
            }
            else if (ex.SocketErrorCode == SocketError.ConnectionRefused)
            {
                code = ConnectionRefused;
            }
            else if (ex.SocketErrorCode == SocketError.HostDown)
            {
                code = HostDown;
            }
            else if (ex.SocketErrorCode == SocketError.HostUnreachable)
            {
                code = HostUnreachable;
            }
            else if (ex.SocketErrorCode == SocketError.HostNotFound)
            {
                code = NameResolutionFailure;
            }

            return code;
        }
    }
}
