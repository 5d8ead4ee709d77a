/*
 * Names stream transport protocols and holds RTMP connection parameters in a serializable struct.
 */
using System;

namespace AlvaLin
{
    public enum Protocol
    {
        UNKNOWN,
        HTTP,
        RTMP,
        M3u8,
    }

    [Serializable]
    public struct RtmpConnectionInfo
    {
        public String app;
        public String playpath;
        public String pageUrl;
        public String flashUrl;
        /// <summary>
        /// As a struct field, this list starts null.
        /// </summary>
        public System.Collections.Generic.List<String> additionalParam;
    };
}
